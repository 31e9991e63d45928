/*
 * An immutable session parameter naming a solution and a project. Both are set once by the
 * constructor and are only exposed for reading.
 */
namespace OblaDex.Core.Model
{
    public class VSActivityParameter : IActivityParameter
    {
        private readonly string _sSolution;
        private readonly string _sProject;

        public VSActivityParameter(string sSolution, string sProject)
        {
            _sSolution = sSolution;
            _sProject = sProject;
        }

        public string SolutionName
        {
            get { return _sSolution; }
        }

        public string ProjectName
        {
            get { return _sProject; }
        }
    }
}
