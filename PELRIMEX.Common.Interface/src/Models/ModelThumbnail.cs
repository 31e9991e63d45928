/*
 * Holds the image bytes of a catalogue item, keyed by an ItemNumber made of its author, library
 * and item numbers. ModelThumbnail raises a change notification for each property it sets, taking
 * the property name through ReflectOn rather than from a literal. ItemNumber defines equality and
 * hashing case-insensitively over its three parts, so two numbers that differ only in case are
 * equal and hash the same.
 */
using System;
using System.ComponentModel;
using PELRIMEX.Common.Interface.Models.Metro;

namespace PELRIMEX.Common.Interface.Models
{
    public class ModelThumbnail : INotifyPropertyChanged
    {
        private byte[] _arrImageData;
        private ItemNumber _objNumber;
        public ModelThumbnail(ItemNumber objNumber)
        {
            this.Number = objNumber;
        }

        public ItemNumber Number
        {
            get { return _objNumber; }
            // Set only from the constructor, where no handler can be subscribed yet, so that
            // notification reaches nobody.
            private set { _objNumber = value; RaisePropertyChanged(Classes.ReflectOn<ModelThumbnail>.GetProperty(x => x.Number).Name); }
        }

        public byte[] ImageData
        {
            get { return _arrImageData; }
            set { _arrImageData = value; RaisePropertyChanged(Classes.ReflectOn<ModelThumbnail>.GetProperty(x => x.ImageData).Name); }
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;


        public void RaisePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(sPropertyName));
            }
        }

        #endregion
    }
    public class ItemNumber
    {

        public ItemNumber(IMetroItem objItem)
            : this(objItem.AuthorNumber, objItem.LibraryNumber, objItem.Number)
        {


        }


        public ItemNumber(string sAuthorNumber, string sLibraryNumber, string sNumber)
        {
            this.AuthorNumber = sAuthorNumber;
            this.LibraryNumber = sLibraryNumber;
            this.Number = sNumber;
        }


        public string Number { get; set; }
        public string LibraryNumber { get; set; }
        public string AuthorNumber { get; set; }

        public override bool Equals(object obj)
        {
            // A null or non-ItemNumber argument leaves objOther null, and the catch turns the
            // resulting exception into false; a null part also yields false.
            var objOther = obj as ItemNumber;
            try
            {
                return Number.Equals(objOther.Number, StringComparison.InvariantCultureIgnoreCase) && LibraryNumber.Equals(objOther.LibraryNumber, StringComparison.InvariantCultureIgnoreCase) && AuthorNumber.Equals(objOther.AuthorNumber, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        /// <summary>
        /// Concatenating the parts means "A","BC" and "AB","C" hash alike, which only adds
        /// collisions, since Equals still compares each part; null parts concatenate as empty and
        /// do not throw.
        /// </summary>
        public override int GetHashCode()
        {
            // Case-insensitive, like Equals.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(AuthorNumber + LibraryNumber + Number);
        }
    }
}
