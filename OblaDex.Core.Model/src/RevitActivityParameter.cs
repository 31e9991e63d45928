/*
 * An immutable session parameter holding a family flag and a view name. Both are set once in the
 * constructor and can only be read after that.
 */
namespace OblaDex.Core.Model
{
    public class RevitActivityParameter : IActivityParameter
    {
        private readonly bool _bIsFamily;
        private readonly string _sViewName;

        public RevitActivityParameter(bool bIsFamily, string sViewName)
        {
            _bIsFamily = bIsFamily;
            _sViewName = sViewName;
        }

        public bool IsFamily
        {
            get { return _bIsFamily; }
        }

        public string ViewName
        {
            get { return _sViewName; }
        }
    }
}
