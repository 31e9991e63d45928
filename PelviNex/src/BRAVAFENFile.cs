/*
 * Pairs a file's metadata (BRAVAFENFileInfo) with its content (an OFCIFileContent) so the two can
 * be read, moved and serialized together. Content comes either from an open FileStream, which is
 * kept as is, or from a byte array, which is written to a new temp file. Serialization stores the
 * info and a snapshot of the bytes. After deserialization the bytes are written back to disk under
 * the static deserialization root, in a subfolder that mirrors the saved folder, and that file is
 * reopened as the content. The FileBytes setter goes through a swappable strategy object, so an
 * assignment made between the deserialization callbacks only buffers the bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace PelviNex
{
    [Serializable]
    public class BRAVAFENFile : IDisposable
    {
        #region #### private ####
        /// <summary>
        /// Strategy behind the FileBytes setter: one implementation builds new temp-file content,
        /// the other only stores the bytes until OnDeserialized runs.
        /// </summary>
        private interface IBytesSetter
        {
            void SetBytes(BRAVAFENFile objFile, byte[] arrBytes);
        }
        //if we are serializing this file, we don't want to create default file
        private class DeserializerBytesSetter : IBytesSetter
        {
            private DeserializerBytesSetter() { }

            /// <summary>
            /// Stores the bytes without touching disk; OnDeserialized later turns
            /// _arrSerializedBytes into real content.
            /// </summary>
            public void SetBytes(BRAVAFENFile objFile, byte[] arrBytes)
            {
                objFile._arrSerializedBytes = arrBytes;
            }

            public static readonly IBytesSetter Instance = new DeserializerBytesSetter();
        }
        private class CommonBytesSetter : IBytesSetter
        {
            private CommonBytesSetter() { }

            /// <summary>
            /// Replaces the content reference with a new temp file holding the bytes; the previous
            /// content is not disposed here.
            /// </summary>
            public void SetBytes(BRAVAFENFile objFile, byte[] arrBytes)
            {
                objFile._objFileContent = new BRAVAFENTemporaryFileStreamContent(arrBytes);
            }

            public static readonly IBytesSetter Instance = new CommonBytesSetter();
        }
        #endregion #### private ####


        #region #### protected ####
        /// <summary>
        /// Serialized with the object; OnDeserialized reads its FilePath and Name to decide where
        /// the restored file is written.
        /// </summary>
        protected BRAVAFENFileInfo _objFileInfo;

        /// <summary>
        /// Not serialized, so it is null until OnDeserialized rebuilds it from the saved bytes.
        /// </summary>
        [NonSerialized]
        protected OFCIFileContent _objFileContent ;
        #endregion #### protected ####

        /// <summary>
        /// Static, so every instance shares it; the BRAVAFENFileStreamContent byte-array
        /// constructor treats it as the root that restored files must stay inside.
        /// </summary>
        internal static string _sDeserializationRootTempFolder = Path.GetTempPath();
        /// <summary>
        /// Passing null resets the root to the system temp path rather than leaving it null.
        /// </summary>
        protected static void SetDeserializationRootTempFolder(string sDeserializationRootTempFolder)
        {
            if (sDeserializationRootTempFolder == null)
            {
                _sDeserializationRootTempFolder = Path.GetTempPath();
            }
            else
            {
                _sDeserializationRootTempFolder = sDeserializationRootTempFolder;
            }
        }


        #region #### file bytes ####
        /// <summary>
        /// Marked non-serialized, so it is set by the serialization callbacks rather than restored
        /// from the stream.
        /// </summary>
        [NonSerialized]
        private BRAVAFENFile.IBytesSetter _objBytesSetter = CommonBytesSetter.Instance; //it's a trick

        /// <summary>
        /// Holds the byte snapshot only between OnSerializing and OnDeserialized; it is cleared
        /// again once the content is rebuilt.
        /// </summary>
        private byte[] _arrSerializedBytes; //serialized object bytes
        #endregion #### file bytes ####

        #region #### Constructors #### 
        /// <summary>
        /// Only this constructor calls StartInstance; _objFileInfo stays null here until SetFile or
        /// the FileInfo setter fills it.
        /// </summary>
        public BRAVAFENFile()
        {
            StartInstance();
        }
        public BRAVAFENFile(FileStream objFile)
        {
            //file content
            SetFile(objFile);
        }
        public BRAVAFENFile(byte[] arrBytes, string sFileFullPath)
        {
            //file content
            SetFile(arrBytes, sFileFullPath);
        }
        #endregion #### Constructors ####



        #region #### Inizialization #### 

        protected virtual void StartInstance()
        {
            //nothing in base
        }
        #endregion #### Inizialization ####


        #region #### methods called on new file #### 
        protected virtual void StartFileInfo()
        {
            _objFileInfo = new BRAVAFENFileInfo();
        }


        /// <summary>
        /// The stream passed in becomes the content's own stream, so disposing this object closes
        /// it.
        /// </summary>
        public virtual void SetFile(FileStream objFile)
        {
            //file content
            _objFileContent = new BRAVAFENFileStreamContent(objFile);
            //file info
            try
            {
                // When _objFileInfo is still null, this call throws NullReferenceException and the
                // catch creates the info and retries; the FileStream constructors always take that
                // path.
                _objFileInfo.SetFile(objFile);
            }
            catch (NullReferenceException)
            {
                //we are deserializing it. We need to start fileinfo as it was deleted in serialization
                StartFileInfo();
                _objFileInfo.SetFile(objFile);
            }
        }

        /// <summary>
        /// The bytes are copied to a new temp file, so the caller's array can be reused afterwards.
        /// </summary>
        public virtual void SetFile(byte[] arrBytes, string sFileFullPath)
        {
            //file content
            _objFileContent = new BRAVAFENTemporaryFileStreamContent(arrBytes);

            //file info
            try
            {
                _objFileInfo.SetFile(arrBytes, sFileFullPath);
            }
            catch (NullReferenceException)
            {
                //we are deserializing it. We need to start fileinfo as it was deleted in serialization
                StartFileInfo();
                _objFileInfo.SetFile(arrBytes, sFileFullPath);
            }
        }
        #endregion #### methods called on new file ####


        #region #### File management #### 
        /// <summary>
        /// Delegates to the content; after a move of temp content, Dispose deletes the file at its
        /// new path.
        /// </summary>
        public void Move(string sFilePath)
        {
            _objFileContent.Move(sFilePath);
        }
        #endregion #### File management ####


        #region #### getters ####

        /// <summary>
        /// Dispose when done!
        /// </summary>
        /// <returns></returns>
        public Stream GetStream()
        {
            // Returns the content's own stream, so disposing it also closes the stream that
            // GetBytes and Move read from.
            return _objFileContent.GetStream();
        }

        public bool IsFromSameSource(string sSourceToCheck)
        {
            return _objFileContent.IsFromSameSource(sSourceToCheck);
        }
        #endregion #### getters ####



        #region #### properties ####
        public BRAVAFENFileInfo FileInfo
        {
            get { return _objFileInfo; }
            set { _objFileInfo = value; }
        }

        public byte[] FileBytes
        {
            get { return _objFileContent.GetBytes(); }
            // Normally creates a new temp file; between OnDeserializing and OnDeserialized it only
            // buffers the bytes.
            set { _objBytesSetter.SetBytes(this, value); }
        }
        #endregion #### properties ####


        #region #### IDisposable ####
        /// <summary>
        /// For temp content this also deletes the backing file; for FileStream content the file
        /// stays on disk.
        /// </summary>
        public virtual void Dispose()
        {
            //dispose current content
            _objFileContent.Dispose();
        }
        #endregion #### IDisposable ####


        #region #### serialization ####

        /// <summary>
        /// Reads the whole content into memory so the bytes travel with the serialized object.
        /// </summary>
        [OnSerializing]
        internal void OnSerializing(StreamingContext context)
        {
            ///////BEFORE SERIALIZING
            _arrSerializedBytes = FileBytes; //read bytes from file
        }
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            ///////BEFORE DESERIALIZING
            _objBytesSetter = DeserializerBytesSetter.Instance; //it's a trick
        }
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            ///////AFTER DESERIALIZING
            //file already created so overwrite it
            if (_objFileContent != null)
            {
                // Releases any content that already exists, so the restored file is the only
                // content left.
                _objFileContent.Dispose();
                _objFileContent = null;
            }
            if (_arrSerializedBytes != null)
            {
                // The file goes to the deserialization root plus the saved folder, e.g. root
                // "/tmp" and FilePath "/data/in" give "/tmp/data/in/<Name>".
                _objFileContent = new BRAVAFENFileStreamContent(_objFileInfo.FilePath, _objFileInfo.Name, _arrSerializedBytes);
            }
            _arrSerializedBytes = null; //free deserializing info

            // Puts back the normal setter so later FileBytes assignments create temp content
            // again.
            _objBytesSetter = CommonBytesSetter.Instance; //restore
        }
        #endregion #### serialization ####
    }
}
