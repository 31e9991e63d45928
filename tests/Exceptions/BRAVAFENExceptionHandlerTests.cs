/*
 * Tests how BRAVAFENExceptionHandler turns a message key and a culture into localized text through
 * an IXTADORDatabase. MessageDatabase plays the database, the command and the field at once,
 * serving rows from a dictionary keyed "key|culture" and counting Close calls. A found row gives
 * its text; a missing row and a failing connection each raise the handler's own exception.
 */
using System;
using System.Collections.Generic;
using JaldeFen.Exception;
using PririNor.Database;
using Xunit;

namespace PELRIMEX.Tests.Exceptions
{
    public class BRAVAFENExceptionHandlerTests
    {
        /// <summary>
        /// Message table of OFCSP_MESSAGE_BY_KEY_AND_CULTURE: (sCD_KEY, sCD_CULTURE) gives DS_MESSAGE.
        /// </summary>
        private class MessageDatabase : IXTADORDatabase, IXTADORDatabaseCommand, IXTADORDatabaseField
        {
            /// <summary>
            /// Keys join sCD_KEY and sCD_CULTURE with '|', the same way Read builds its lookup.
            /// </summary>
            public Dictionary<string, string> Messages = new Dictionary<string, string>();
            /// <summary>
            /// Setting this makes Open throw, which drives the connection-error path.
            /// </summary>
            public bool Fails;
            public int Closed;
            private string _sCommand;
            private Dictionary<string, object> _mapParams = new Dictionary<string, object>();
            private string _sRow;
            private bool _bRead;

            public IXTADORDatabaseCommand GetCommand() { return this; }
            /// <summary>
            /// Clears the parameters and the read flag, so each lookup starts fresh.
            /// </summary>
            public void StartCommand(string sCommand) { _sCommand = sCommand; _mapParams.Clear(); _bRead = false; }
            public void AddParameter(string sName, object objValue) { _mapParams[sName] = objValue; }
            public void Open()
            {
                // Any command other than the message procedure also throws, so the handler must
                // use that exact name.
                if (Fails || _sCommand != "OFCSP_MESSAGE_BY_KEY_AND_CULTURE") throw new InvalidOperationException("no connection");
            }
            public bool Read()
            {
                _sRow = null;
                // Only the first Read after StartCommand can return a row. Later calls return
                // false, so any read loop ends after one row.
                if (!_bRead) Messages.TryGetValue(_mapParams["sCD_KEY"] + "|" + _mapParams["sCD_CULTURE"], out _sRow);
                _bRead = true;
                return _sRow != null;
            }
            public IXTADORDatabaseField FieldByName(string sFieldName)
            {
                // DS_MESSAGE is the only field; any other name throws KeyNotFoundException.
                if (sFieldName != "DS_MESSAGE") throw new KeyNotFoundException(sFieldName);
                return this;
            }
            public string AsString { get { return _sRow; } }
            public void Close() { Closed++; }
        }

        [Fact]
        public void LocalizedMessageIsReadByKeyAndCulture()
        {
            MessageDatabase objDb = new MessageDatabase();
            objDb.Messages["InvalidLogin|pt-BR"] = "Login inválido";
            BRAVAFENExceptionHandler.InitializeDatabase(objDb);
            // The exception's Message is used as the key, so it must be "InvalidLogin" for the
            // "InvalidLogin|pt-BR" row to be found.
            Assert.Equal("Login inválido", BRAVAFENExceptionHandler.GetLocalizedMessage(new BRAVAFENInvalidLoginException().Message, "pt-BR"));
            Assert.Equal(1, objDb.Closed);
        }

        [Fact]
        public void MissingRowAndDatabaseFailureBecomeFaults()
        {
            MessageDatabase objDb = new MessageDatabase();
            objDb.Messages["InvalidLogin|pt-BR"] = "Login inválido";
            BRAVAFENExceptionHandler.InitializeDatabase(objDb);
            // Only pt-BR has a row, so asking for en-US raises BRAVAFENItemDoesNotExistsException.
            BRAVAFENItemDoesNotExistsException excMissing = Assert.IsType<BRAVAFENItemDoesNotExistsException>(Record.Exception(() => BRAVAFENExceptionHandler.GetLocalizedMessage("InvalidLogin", "en-US")));
            Assert.Equal("ItemDoesNotExists", excMissing.Message);
            objDb.Fails = true;
            BRAVAFENDatabaseConnectionErrorException excDb = Assert.IsType<BRAVAFENDatabaseConnectionErrorException>(Record.Exception(() => BRAVAFENExceptionHandler.GetLocalizedMessage("InvalidLogin", "pt-BR")));
            Assert.Equal("DatabaseConnectionError", excDb.Message);
            // The InvalidOperationException thrown by Open is kept as the inner exception.
            Assert.IsType<InvalidOperationException>(((Exception)(object)excDb).InnerException);
            // Two lookups give two Close calls, so the connection is closed even when no row is
            // found or Open throws.
            Assert.Equal(2, objDb.Closed);
        }
    }
}
