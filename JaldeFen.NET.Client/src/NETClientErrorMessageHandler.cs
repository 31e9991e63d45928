using System;
using System.IO;
using System.Globalization;
using System.ServiceModel;
using Microsoft.Win32;
using JaldeFen.Utilities.IO;
using JaldeFen.NET.Client.Controllers;
using JaldeFen.NET.Client.NetWS;

namespace JaldeFen.NET.Client
{
    /// <summary>
    /// Esta classe é responsável por gerar as mensagens de erro da biblioteca NETClient.
    /// </summary>
    public class NETClientErrorMessageHandler
    {
        /// <summary>
        /// Web Service responsável por fornecer as mensagem de erro, de acordo com o idioma local.
        /// </summary>
        private static MelnoNiaSoapClient CONST_OBJ_NET_SERVICE = DefaultServiceConnector.GetDefaultClient();

        /// <summary>
        /// Método utilizado para recuperar mensagens de erro desconhecidas e apresentar uma mensagem amigável.
        /// </summary>
        /// <param name="excUnknownError">Erro desconhecido.</param>
        /// <returns>Mensagem amigável que representa o erro desconhecido.</returns>
        public static string GetUnknownErrorMessage(Exception excUnknownError)
        {
            try
            {
                // A direct cast is used as the type test. Any exception that is not a
                // FaultException throws InvalidCastException and takes the untranslated path below.
                return (GetErrorMessage((FaultException)excUnknownError));
            }
            catch (InvalidCastException)
            {
                // The message is returned as it stands, with no service call.
                return GetNotSoapErrorMessage(excUnknownError);
            }
        }

        /// <summary>
        /// Método utilizado para recuperar mensagens de erro, vindas de erros do tipo FaultException, e apresentar uma mensagem amigável.
        /// </summary>
        /// <param name="excError">Objeto do tipo FaultException que representa o erro.</param>
        /// <returns>Mensagem amigável que representa o erro do tipo FaultException.</returns>
        public static string GetErrorMessage(FaultException excError)
        {
            LogError(excError);
            try
            {
                // The original fault is logged before the service is asked, so it is recorded even
                // when the service cannot be reached. The fault text is sent as the message code,
                // together with the UI culture name, for example "pt-BR".
                return CONST_OBJ_NET_SERVICE.GetErrorMessage(excError.Message, CultureInfo.CurrentCulture.Name);
            }
            catch (FaultException)
            {
                // A SOAP fault from the translating call leads to one more identical request. If
                // that also fails, the caller gets the message of the new failure, not of the
                // original fault.
                return GetMelnoNiaErrorMessage(excError);
            }
            catch(Exception e)
            {
                // Any other failure, such as a network error, returns that failure's own message
                // instead of a translation.
                return GetNotSoapErrorMessage(e);
            }
        }

        private static string GetNotSoapErrorMessage(string sMessage)
        {
            LogError(sMessage);
            return sMessage;
        }

        private static string GetNotSoapErrorMessage(Exception excUnknownError)
        {
            LogError(excUnknownError);
            return (excUnknownError.Message);
        }

        /// <summary>
        /// Método utilizado para recuperar mensagens de erro, vindas do Web Service JaldeFen.NET.
        /// </summary>
        /// <param name="sMessageCode">Mensagem de erro originada no Web Service JaldeFen.NET.</param>
        /// <returns>Mensagem com base na mensagem de erro originada no Web Service JaldeFen.NET.</returns>
        public static string GetMelnoNiaErrorMessage(string sMessageCode)
        {
            try
            {
                return CONST_OBJ_NET_SERVICE.GetErrorMessage(sMessageCode, CultureInfo.CurrentCulture.Name);
            }
            catch (Exception e)
            {
                return GetNotSoapErrorMessage(e);
            }
        }

        /// <summary>
        /// Método utilizado para recuperar mensagens de erro, vindas de erros do tipo FaultException originadas no Web Service JaldeFen.NET.
        /// </summary>
        /// <param name="excError">Objeto do tipo FaultException, originada no Web Service JaldeFen.NET, que representa o erro.</param>
        /// <returns>Mensagem amigável que representa o erro do tipo FaultException.</returns>
        private static string GetMelnoNiaErrorMessage(FaultException excError)
        {
            try
            {
                return CONST_OBJ_NET_SERVICE.GetErrorMessage(excError.Message, CultureInfo.CurrentCulture.Name);
            }
            catch (Exception e)
            {
                return GetNotSoapErrorMessage(e);
            }
        }

        /// <summary>
        /// Método utilizado para gravar uma mensagem de erro e o Stack Trace que originou, no arquivo de log.
        /// </summary>
        /// <param name="sMessage">Mensagem de erro a ser gravada.</param>
        /// <param name="sStackTrace">Stack Trace do erro a ser gravada.</param>
        public static void LogError(string sMessage, string sStackTrace)
        {
            // The registry is read again on every call, so EnableLog and DisableLog take effect
            // without a restart.
            if (CanLog())
            {
                string sLogFile = Properties.Settings.Default.NETClientLogFile;
                // Message and stack go out as two separate writes, message first.
                BRAVAFENLog.LogMessageToFile("Message: " + sMessage, sLogFile);
                BRAVAFENLog.LogMessageToFile("Stack: " + sStackTrace, sLogFile); 
            }
        }

        /// <summary>
        /// Método utilizado para gravar uma mensagem de erro em um arquivo de log.
        /// </summary>
        /// <param name="sMessage">Mensagem de erro a ser gravada.</param>
        public static void LogError(string sMessage)
        {
            // A placeholder resource text stands in for the stack trace when only a message is
            // known.
            LogError(sMessage, Properties.Resources.msgSaveErrorUnknowStackTrace);
        }

        /// <summary>
        /// Método utilizado para gravar um erro do tipo exception em um arquivo de log.
        /// </summary>
        /// <param name="e">Erro a ser gravado no arquivo de log.</param>
        public static void LogError(Exception e)
        {
            LogError(e.Message, e.StackTrace);
        }

        /// <summary>
        /// Verifica se deverá ser realizado o log de erros.
        /// </summary>
        /// <returns>True indica que deverá realizar 
        /// o log de erros, false caso contrário.</returns>
        public static bool CanLog()
        {
            string sRegistryNameLogErros = "log_errors";
            try
            {
                // OpenSubKey returns null when the key is missing, and GetValue returns null when
                // the value is missing. Either case makes the chained call throw
                // NullReferenceException, which is handled below.
                string sValue = Registry.CurrentUser.
                    OpenSubKey("SOFTWARE\\JaldeFen\\ProjectControlME").
                    GetValue(sRegistryNameLogErros).ToString();
                if (sValue == null)
                {
                    DisableLog();
                }
                // Only the exact string "1" turns logging on. Any other stored value counts as
                // off.
                return (sValue == "1");
            }
            catch (NullReferenceException)
            {
                // A missing key or value is written back as "0", so the setting exists on the next
                // check.
                DisableLog();
            }
            return false;
        }

        /// <summary>
        /// Habilita a geração do log de erros.
        /// </summary>
        public static void EnableLog()
        {
            ToogleLog("1");
        }

        /// <summary>
        /// Desabilita a geração do log de erros.
        /// </summary>
        public static void DisableLog()
        {
            ToogleLog("0");
        }

        /// <summary>
        /// Realiza o toggle, habilitando ou desabilitando, 
        /// o log de erros.
        /// </summary>
        /// <param name="sValue">Valor a ser atribuido ao campo que 
        /// indica a geração ou não do log de erros.</param>
        private static void ToogleLog(string sValue)
        {
            string sRegistryNameLogErros = "log_errors";
            RegistryKey objRegistreyKey;
            // CreateSubKey opens the key if it already exists and creates it otherwise, so this
            // works on first use. The key sits under HKEY_CURRENT_USER, so the setting is per
            // user.
            objRegistreyKey = Registry.CurrentUser.
                CreateSubKey("SOFTWARE\\JaldeFen\\ProjectControlME",
                RegistryKeyPermissionCheck.ReadWriteSubTree);
            // The value is stored as a string to match the "1" comparison in CanLog.
            objRegistreyKey.SetValue(sRegistryNameLogErros, sValue);
            objRegistreyKey.Flush();
        }

        /// <summary>
        /// Recupera o ponteiro para o arquivo de log de erros do JaldeFen.
        /// </summary>
        /// <returns>Ponteiro do arquivo.</returns>
        public static FileStream GetLogFile()
        {
            return (BRAVAFENLog.GetLogMessageFile(Properties.Settings.Default.NETClientLogFile));    
        }

        /// <summary>
        /// Remove o arquivo de log do JaldeFen do disco rígido.
        /// </summary>
        public static void DeleteLogFile()
        {
            // The file name from the settings is resolved inside the TEMP folder. File.Delete does
            // not throw when the file is absent.
            File.Delete(Environment.GetEnvironmentVariable("TEMP") + "\\" + Properties.Settings.Default.NETClientLogFile);
        }
    }
}
