using System;
using JaldeFen.Fields.API;
using MelnoNia.Core.Entities;
using JaldeFen.Basics.Entities;

namespace MelnoNia.Core.Services
{
    /// <summary>
    /// Static object for retrieving field(s) information.
    /// </summary>
    public static class OFCNETFieldServices
    {
        /// <summary>
        /// Method responsible by loading the field given its name.
        /// </summary>
        public static BRAVAFEN_USER_FIELD GetField(BRAVAFENSessionKey objSession, String sFieldKey)
        {
            // Creates a new field object on every call and loads it by the given key within the
            // session.
            BRAVAFEN_USER_FIELD objField = new BRAVAFEN_USER_FIELD();
            objField.Load(objSession, sFieldKey);
            return objField;
        }

        /// <summary>
        /// Method responsible by getting a response of a field from a user give its name.
        /// </summary>
        public static BRAVAFEN_USER_FIELD_RESPONSE GetUserResponse(BRAVAFENSessionKey objSession, 
            BRAVAFEN_USER objUser, String sFieldName)
        {
            BRAVAFEN_USER_FIELD objField = GetField(objSession, sFieldName);
            // The field is resolved by name first, and then the user's response for that field is
            // read.
            return objUser.GetFieldResponse(objSession, objField);
        }

        /// <summary>
        /// Method responsible by returning the company field.
        /// </summary>
        public static BRAVAFEN_USER_FIELD GetCompanyField(BRAVAFENSessionKey objSession)
        { return GetField(objSession, "Company"); }

        /// <summary>
        /// Method responsible by returning the avatar field.
        /// </summary>
        public static BRAVAFEN_USER_FIELD GetAvatarField(BRAVAFENSessionKey objSession)
        { return GetField(objSession, "Avatar"); }

        /// <summary>
        /// Method responsible by getting the company information from a user.
        /// </summary>
        public static BRAVAFEN_USER_FIELD_RESPONSE GetCompany(BRAVAFENSessionKey objSession, BRAVAFEN_USER objUser)
        {
            // The names "Company" and "Avatar" used by these helpers must match the stored field
            // keys.
            BRAVAFEN_USER_FIELD objField = GetCompanyField(objSession);
            return objUser.GetFieldResponse(objSession, objField);
        }
        
        /// <summary>
        /// Method responsible by getting the avatar information from a user.
        /// </summary>
        public static BRAVAFEN_USER_FIELD_RESPONSE GetAvatar(BRAVAFENSessionKey objSession, BRAVAFEN_USER objUser)
        {
            BRAVAFEN_USER_FIELD objField = GetAvatarField(objSession);
            return objUser.GetFieldResponse(objSession, objField);
        }

        /// <summary>
        /// Method responsible by setting the user avatar.
        /// </summary>
        public static BRAVAFEN_USER_FIELD_RESPONSE SetUserAvatar(BRAVAFENSessionKey objSession, 
            BRAVAFEN_USER objUser, byte[] arrBytes)
        {
            // Each call builds a new response marked active and posts it. The avatar field is
            // loaded again on every call.
            BRAVAFEN_USER_FIELD_RESPONSE objAvatar = new BRAVAFEN_USER_FIELD_RESPONSE();
            objAvatar.Field = GetAvatarField(objSession);
            objAvatar.UserOwner = objUser;
            objAvatar.Value = arrBytes;
            objAvatar.Active = true;
            // Post receives the caller's session, so any access check applies to that session.
            objAvatar.Post(objSession);

            // The result is never null; failures surface as exceptions from Post.
            return objAvatar;
        }

        /// <summary>
        /// Verify if a response is active.
        /// </summary>
        public static bool IsActive(BRAVAFEN_USER_FIELD_RESPONSE objResponse)
        {
            // A null response counts as inactive.
            return (objResponse != null && objResponse.Active);
        }
    }

    /// <summary>
    /// Responsible by keeping the User's fields information.
    /// </summary>
    public static class UserFieldExtension
    {
        /// <summary>
        /// Method responsible by updating a user avatar.
        /// </summary>
        public static Boolean SaveAvatar(this BRAVAFEN_USER objUser,
            BRAVAFENSessionKey objSession, byte[] arrBytes)
        {
            // Always true when it returns, because SetUserAvatar never returns null. A failed save
            // throws instead.
            return (OFCNETFieldServices.SetUserAvatar(objSession, objUser, arrBytes) != null);
        }

        /// <summary>
        /// Returns the company information from the user.
        /// </summary>
        /// <returns>Company</returns>
        public static String GetCompany(this BRAVAFEN_USER objUser, BRAVAFENSessionKey objSession)
        {
            BRAVAFEN_USER_FIELD_RESPONSE objCompanyField = OFCNETFieldServices.GetCompany(objSession, objUser);
            
            // A null response gives null, and so does a value that is not a string.
            try { return objCompanyField.Value as String; }
            catch (NullReferenceException objException) { return null; }
        }

        /// <summary>
        /// Returns the avatar information from the user.
        /// </summary>
        /// <returns>Avatar</returns>
        public static byte[] GetAvatar(this BRAVAFEN_USER objUser, BRAVAFENSessionKey objSession)
        {
            BRAVAFEN_USER_FIELD_RESPONSE objAvatarField = OFCNETFieldServices.GetAvatar(objSession, objUser);

            // Same rule for the avatar: a null response or a value that is not a byte array gives
            // null.
            try { return objAvatarField.Value as byte[]; }
            catch(NullReferenceException objException) { return null; }
        }
    }
}
