/*
 * Contract for storing client usage records as files: saving and loading clients and ticks, moving
 * files to and from a backup folder, and holding a folder lock.
 */
using OblaDex.Core.Model;
using OblaDex.Core.Requirements;
using System.Collections.Generic;

namespace OblaDex.Core.XmlDAO.Interface
{
    public interface IFileDAOClient: 
        Requirement_2013_003,
        Requirement_2013_004,
        Requirement_2013_005,
        Requirement_2013_009
    {
        bool SaveClient(ISoftware objClientInfo);
        IList<ISoftware> LoadClients();
        IList<JsonClient> LoadJsonClients();
        void CreateBackUp();
        void RecoverBackUp(string sFileNameToRecover);
        void CleanBackUp(string sFileNameToRemove);
        bool CreateLockFile();
        void RemoveLockFile();
        bool SaveTicks(ITick objTicks);
        ITick LoadTicks();
    }
}
