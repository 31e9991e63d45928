/*
 * A tag with an identifier and text; AJson serializes both public properties when GetJsonFormat is
 * called.
 */
using System;

namespace OblaDex.Core.Model
{
    public class Tag : AJson, ITag
    {
        #region Constructors

        public Tag()
        { }

        #endregion

        #region Properties

        public int ID { get; set; }

        public String TagValue { get; set; }
        #endregion
    }
}
