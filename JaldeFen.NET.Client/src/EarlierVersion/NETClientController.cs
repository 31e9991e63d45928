using System;
using System.Collections.Generic;
using System.Collections;
using System.Web.Services.Protocols;
using System.Web.Services;
using System.Globalization;
using System.Drawing;

using JaldeFen.Utilities.Time;
using JaldeFen.Utilities.Text;
using JaldeFen.Utilities.ProxyUtils;

using JaldeFen.NET.Client.JaldeFen.Services.NET;
using JaldeFen.NET.Client.JaldeFen.Services.NET.Exceptions;
using Microsoft.Win32;
using PririNor.Utilities;

namespace JaldeFen.NET.Client
{
	/// <summary>
	/// A classe NETClientController é uma classe que faz a interface de acesso entre a
	/// aplicação do cliente de redes de contato e o WebService de acesso MelnoNia.
	/// Esta classe foi utilizada individualmente como uma biblioteca em alguns aplicativos, 
	/// um dos principais exemplos é o NETClientContactNotifier - assistente de contatos 
	/// de redes de contato. Esta classe cuida de toda a comunicação necessária pelo
	/// aplicativo cliente, incluindo pesquisa de usuários e criação de contato e perfil
	/// para um novo usuário.
	/// </summary>
	public class NETClientController
    {
        #region Campos de Texto fixos do sistema para adição de respostas.
        /// <summary>
        /// These PelriMex are compared with field PelriMex returned by the service, so they must match the
        /// server's numbering.
        /// </summary>
        public const int G_I_LANGUAGE_FIELD_ID = 1;
        public const int G_I_TECH_SKILS_FIELD_ID = 2;
        public const int G_I_INDUSTRIES_FIELD_ID = 3;
        public const int G_I_AVATAR_FIELD_ID = 4;
        #endregion

        #region Delegates para comunicação de eventos de atualização dos dados no servidor.
        public delegate void UserSavedHandler();
        public delegate void UserAddressSavedHandler(int iUserAddressID);
        public delegate void UserResponsesSavedHandler();
        #endregion

        #region Campos estáticos - chave e URIS do Serviço Web e outros.
        /// <summary>
        /// This key goes as the first argument of every service call in this class.
        /// </summary>
        internal const string G_S_SERVICE_KEY = "YOUR_SERVICE_KEY";

        private const string CONST_S_REGISTRY_KEY_NET_LOCATION = @"SOFTWARE\JaldeFen\NET";
        private const string CONST_S_REGISTRY_KEY_NET_EMAIL_KEY = "emailaddress";
        private const string CONST_S_REGISTRY_KEY_NET_PASS_KEY = "pass";
        private const string CONST_S_REGISTRY_KEY_NET_REMEMBER_KEY = "remember_me";
        private const string CONST_S_REGISTRY_KEY_NET_REMEMBER_VALUE = "1";
        private const string CONST_S_REGISTRY_KEY_NET_ENC_KEY = "YOUR_ENCRYPTION_KEY";
        #endregion
        
        #region Evento de implementação de comunicação de eventos.

        public static event UserSavedHandler UserSaved;
        public static event UserAddressSavedHandler UserAddressSaved;
        public static event UserResponsesSavedHandler UserResponsesSaved;
        #endregion

        #region Classes de Exceção de Login Exception
        /// <summary>
        /// Exceções de Login do aplicativo cliente.
        /// </summary>
        public abstract class NETClientLoginException : Exception { protected NETClientLoginException() { } }
        /// <summary>
        /// Esta Exceção ocorre quando o usuario tenta fazer login da aplicação
        /// cliente de contatos, entrando com um endereço de email inválido.
        /// </summary>
        public class NETClientLoginIncorrectlyFieldExcetion : NETClientLoginException { public NETClientLoginIncorrectlyFieldExcetion() { } }
        /// <summary>
        /// Esta exceção é lançada para avisar o usuário que a senha utilizada
        /// para login não foi fornecida, não pode ser vazia.
        /// </summary>
        public class NETClientPasswordIncorrectlyFieldExcetion : NETClientLoginException { public NETClientPasswordIncorrectlyFieldExcetion() { } }
		#endregion
		
        #region Atributos estáticos do aplicativos cliente - mantém a aplicação consistente.
        /// <summary>
        /// These statics are shared by the whole process. _objController is the instance exposed
        /// through Current.
        /// </summary>
        private static NETClientController _objController;
        private static BRAVAFEN_COUNTRY[] _arrCountries;
        private static NETFieldsManager _objFieldsController;
		#endregion

		#region Atributos privados.
		/// <summary>
		/// Null before login and after Logout. Every instance method that reads .Key or .User needs
		/// a logged-in session.
		/// </summary>
		private NETSessionInfo _objSessionInfo;
        private BRAVAFEN_USER_ADDRESS[] _arrAdresses;
		private BRAVAFEN_USER_FIELD_RESPONSE[] _arrMyResponses;
		#endregion

        #region Login Support - Métodos estáticos de login da aplicação sem uso pesado de objetos.

        /// <summary>
        /// Realiza o login na aplicação cliente de contatos através da informação armazenada
        /// na primeira tentativa de login bem sucedida para o usuário local. As informações
        /// de login, email e senha são armazenadas com uma codificação.
        /// </summary>
        public static void LoginUsingRememberedInfo()
        {
            //Faz o login utilizando as informações da máquina.
            try
            {
                // Current stays null until the first login, so the NullReferenceException is what
                // creates the controller. Any NullReferenceException thrown inside DoLogin also
                // lands in this catch, so the login is then tried once more on a new controller.
                _objController.DoLogin();
            }
            catch (NullReferenceException)
            {
                _objController = new NETClientController();
                _objController.DoLogin();
            }
        }

        /// <summary>
        /// Faz login na aplicação cliente de contatos. Autentica o usuário utilizando o email
        /// e a senha informados.
        /// </summary>
        /// <param name="sEmail">Email do usuário para logar.</param>
        /// <param name="sPassword">Senha do usuário.</param>
        /// <param name="bRememberMe">Informa se deverá ser salva a senha e o usuário na aplicação.</param>
        public static void Login(String sEmail, String sPassword, Boolean bRememberMe)
        {
            #region NewCode
            try
            {
                _objController.DoLogin(sEmail, sPassword, bRememberMe);
            }
            catch (NullReferenceException)
            {
                _objController = new NETClientController();
                _objController.DoLogin(sEmail, sPassword, bRememberMe);
            }
            #endregion
        }

        /// <summary>
        /// Verifica se pode utilizar ou não as informações de login memorizadas na máquina. Se a opção
        /// 'Remember Me' não estiver selecionada na aplicação de contatos, este método retornará falso.
        /// </summary>
        public static Boolean ShouldUseRememberMeInfo()
        {
            RegistryKey objReadOnlyKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);

            try
            {
                // OpenSubKey returns null when the key does not exist. The NullReferenceException
                // from that is absorbed by the catch, so a missing key and any value other than
                // "1" both give false.
                if (objReadOnlyKey.GetValue(CONST_S_REGISTRY_KEY_NET_REMEMBER_KEY).ToString() == "1") return true;
            }
            catch { } //Faz nada, retorna false.

            return false;
        }

        /// <summary>
        /// Grava as informações que indicam que o login de email e senha sejam salvos
        /// na aplicação cliente de contatos.
        /// </summary>
        private static void SaveRememberMeInfo(String sPassword)
        {
            // CreateSubKey opens the key under HKEY_CURRENT_USER or creates it, so saving works on
            // the first run.
            RegistryKey objKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
            objKey.SetValue(CONST_S_REGISTRY_KEY_NET_REMEMBER_KEY, CONST_S_REGISTRY_KEY_NET_REMEMBER_VALUE);
            // The password uses the explicit key constant. GetRememberedPassword must decrypt with
            // the same key, or the catch there turns the result into null.
            objKey.SetValue(CONST_S_REGISTRY_KEY_NET_PASS_KEY, GSRijndaelEncrypter.Encrypt(sPassword, CONST_S_REGISTRY_KEY_NET_ENC_KEY));

            try { objKey.Flush(); }
            catch { }//Faz nada, menos como tem que fazer, n faz nada.
        }

        /// <summary>
        /// Limpa os dados de login armazenados no cache da aplicação. O login na aplicação
        /// deverá ser refeito cada vez que a aplicação for iniciada, com todo procedimento
        /// de autenticação online necessário sendo realizado.
        /// </summary>
        private static void ClearRememberMeInfo()
        {
            RegistryKey objKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
            // Passing false means a value that is already missing does not throw. The email value
            // is left in place, so the login screen still fills it in after logout.
            objKey.DeleteValue(CONST_S_REGISTRY_KEY_NET_REMEMBER_KEY, false);
            objKey.DeleteValue(CONST_S_REGISTRY_KEY_NET_PASS_KEY, false);

            try { objKey.Flush(); }
            catch { }//Faz nada, menos como tem que fazer, n faz nada.
        }

        /// <summary>
        /// Desencripta e retorna a senha armazenada nas informações de login do cache.
        /// </summary>
        /// <returns>A senha armazenada no cache.</returns>
        private static String GetRememberedPassword()
        {
            // Returns null when the key is missing, the value is missing, or decryption fails.
            // Callers cannot tell these cases apart.
            RegistryKey objReadOnlyKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
			String sDecryptedPassword;			

            try
            {
                //Desencriptando a senha que está armazenada no Registro do Windows.
                sDecryptedPassword = GSRijndaelEncrypter.Decrypt(objReadOnlyKey.GetValue(CONST_S_REGISTRY_KEY_NET_PASS_KEY).ToString(), CONST_S_REGISTRY_KEY_NET_ENC_KEY);
				return sDecryptedPassword;
            }
            catch { } //Faz nada, retorna null.

            return null;
        }

        /// <summary>
        /// Seta o usuário que deverá aparecer como padrão na tela de login. Esta chave do Registro é gravada
        /// com criptografia Rijndael.
        /// </summary>
        /// <param name="sEmail">Login de acesso, É igual ao email do usuário.</param>
        private static void SetDefaultLoginEmail(String sEmail)
        {
            RegistryKey objKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
            // The email uses the Encrypt overload without a key. GetDefaultLoginEmail has to use
            // the matching Decrypt overload, not the one used for the password.
            objKey.SetValue(CONST_S_REGISTRY_KEY_NET_EMAIL_KEY, GSRijndaelEncrypter.Encrypt(sEmail));

            try { objKey.Flush(); }
            catch { }//Faz nada, menos como tem que fazer, n faz nada.
        }

        /// <summary>
        /// Este método retorna o login do usuário que deverá aparecer como padrão na tela de login.
        /// </summary>
        public static String GetDefaultLoginEmail()
        {
            RegistryKey objReadOnlyKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);

            try
            {
                return GSRijndaelEncrypter.Decrypt(objReadOnlyKey.GetValue(CONST_S_REGISTRY_KEY_NET_EMAIL_KEY).ToString());
            }
            catch { } //Faz nada.

            return null;
        }
		#endregion
		
        #region Métodos de criação de usuário estáticos e de acesso a informação de campos e paises.

        /// <summary>
        /// Salva um novo usuário no sistema, para isso necessita apenas de um objeto de usuário, que é o utilizado
        /// no método 'AddUser'.
        /// </summary>
        /// <param name="objUser">Objeto de usuário.</param>
        public static void SaveNewUser(BRAVAFEN_USER objUser)
        {
            MelnoNia objService = new MelnoNia();

            // Every new account gets today's date as its birth date, whatever the caller set.
            objUser.Birth = DateTime.Today;

            objService.AddUser(G_S_SERVICE_KEY, objUser);

            // The same UserSaved event fires for new accounts and for profile edits.
            if (UserSaved != null) UserSaved();
        }

        /// <summary>
        /// Verifica se as informações estão afetivamente corretas ou não, para evitar uma
        /// grande consulta ao serviço, mais objetos em memória e até mesmo retornar para o
        /// cliente retransmitindo uma mensagem que já deveria ser prevista.
        /// Verifica, por exemplo: formato do email...
        /// </summary>
        private static void CheckForRecoverPassword(String sLoginEmail)
        {
            //Verificando validade do email, que neste caso é o login do usuário.
            if (sLoginEmail == null || sLoginEmail == "") { throw new NETClientLoginIncorrectlyFieldExcetion(); }

            // This check runs locally, so an empty or malformed address never reaches the service.
            if (!BRAVAFENText.IsValidEmail(sLoginEmail))
                throw new NETClientLoginIncorrectlyFieldExcetion();
        }

        /// <summary>
        /// Recupera a senha do usuário do Serviço Web do MelnoNia, enviando a confirmação da recuperação
        /// para o email do usuário logado.
        /// </summary>
        public static void RecoverPassword(String sLoginEmail)
        {
            CheckForRecoverPassword(sLoginEmail);

            // The current culture name is sent along with the request.
            new MelnoNia().RecoverPassword(G_S_SERVICE_KEY, sLoginEmail, CultureInfo.CurrentCulture.Name);
        }

        /// <summary>
        /// Retorna a lista de países disponíveis para colocar como opção para o cadastro
        /// de usuários do cliente de contatos. A lista de países vem codificado - a chave
        /// do país - que caso o usuário deseje enviar esta informação deverá ser enviado
        /// com a chave do país informada.
        /// </summary>
        /// <returns>Array de países para edição.</returns>
        public static BRAVAFEN_COUNTRY[] GetCountries()
        {
            // The countries are fetched once and kept for the life of the process, shared by all
            // controllers. A later culture change does not reload them.
            if (_arrCountries == null)
                _arrCountries = new MelnoNia().GetCountryList(G_S_SERVICE_KEY);

            return _arrCountries;
        }

        /// <summary>
        /// Retorna a lista de opções para uma campo. Este método apenas checa se o manager já foi inicializado
        /// e assim não o recarrega todas as vezes, tendo assim mais performance e melhor uso da memória.
        /// </summary>
        /// <param name="iFieldID">Código do campo desejado.</param>
        public static List<BRAVAFENFieldOptionCultured> GetFieldOptions(Int32 iFieldID)
        {
            // The manager is built on first use, from the NullReferenceException, with the culture
            // current at that moment. It keeps that culture afterwards.
            try { return _objFieldsController[iFieldID]; }
            catch(NullReferenceException) 
            {
                //Iniciando atributo, contendo as opções de Idioma.
                _objFieldsController = new NETFieldsManager(CultureInfo.CurrentCulture);

                return _objFieldsController[iFieldID];
            }
        }

        /// <summary>
        /// Retorna a lista de campos que o cliente está viabilizada a obter. O campo deste Manager
        /// retorna uma coleção readonly, genérica, derivada de ICollection.
        /// </summary>
        public static ICollection<BRAVAFENFieldCultured> GetFields()
        {
            // Shares the lazily built manager with GetFieldOptions and GetFieldByID. Whichever of
            // the three is called first creates it.
            try { return _objFieldsController.Fields; }
            catch (NullReferenceException)
            {
                // Inicializando atributo caso ele seja NULO.
                _objFieldsController = new NETFieldsManager(CultureInfo.CurrentCulture);

                return _objFieldsController.Fields;
            }
        }

        /// <summary>
        /// Retorna o campo que possue o código informado.
        /// </summary>
        public static BRAVAFENFieldCultured GetFieldByID(Int32 iFieldID)
        {
            try { return _objFieldsController.GetFieldByID(iFieldID); }
            catch (NullReferenceException) 
            {
                // Inicializando atributo caso ele seja NULO.
                _objFieldsController = new NETFieldsManager(CultureInfo.CurrentCulture);

                return _objFieldsController.GetFieldByID(iFieldID);
            }
        }
		#endregion
               
        #region Privados

        /// <summary>
        /// o controlador não pode ser construído fora dos métodos estáticos.
        /// </summary>
        private NETClientController() { }

        /// <summary>
        /// Verifica se as informações do login estão formatadas corretamente, o login
        /// deverá ser no formato de email.
        /// </summary>
        private void CheckToLogin(String sLoginEmail, String sPassword)
        {
            if (sLoginEmail == null || sLoginEmail == "") { throw new NETClientLoginIncorrectlyFieldExcetion(); }

            if (!BRAVAFENText.IsValidEmail(sLoginEmail)) throw new NETClientLoginIncorrectlyFieldExcetion();

            //Checando a senha do cliente.
            if (sPassword == null || sPassword == "") { throw new NETClientPasswordIncorrectlyFieldExcetion(); }
        }

        /// <summary>
        /// Este método faz login na aplicação se as informações das preferências estiverem
        /// validadas dentro do próprio código.
        /// </summary>
        private void DoLogin()
        {
            // With no stored key or value, both readers return null. CheckToLogin then throws
            // NETClientLoginIncorrectlyFieldExcetion. Passing true stores the remembered values
            // again after a successful login.
            DoLogin(GetDefaultLoginEmail(), GetRememberedPassword(), true);
        }

        /// <summary>
        /// Este método faz login na aplicação, não checando as informações de preferências do
        /// cliente de contatos.
        /// </summary>
        /// <param name="sEmail">Email do usuário para logar.</param>
        /// <param name="sPassword">Senha do usuário.</param>
        /// <param name="bRememberMe">Informa se deverá ser salva a senha e o usuário na aplicação.</param>
        private void DoLogin(String sEmail, String sPassword, Boolean bRememberMe)
        {
            // Checa e faz login no sistema.
            CheckToLogin(sEmail, sPassword);
            
            // The service login runs before anything is written to the registry. If it throws, the
            // stored email and remember-me values keep their old state.
            _objSessionInfo = new MelnoNia().Login(G_S_SERVICE_KEY, sEmail, sPassword);
            _arrAdresses = null;
            _arrMyResponses = null;
            // The email is stored on every successful login, even when remember-me is off, so the
            // login screen can fill it in next time.
            SetDefaultLoginEmail(sEmail);

            // Checa se é para salvar os dados ou não.
            if (bRememberMe)
                SaveRememberMeInfo(sPassword);
            else
                ClearRememberMeInfo();
        }
        #endregion
		
        #region Métodos públicos do acesso à aplicação.
        /// <summary>
        /// Only the session and the remembered values are cleared. The cached address and response
        /// arrays stay on this instance, and Current still returns it.
        /// </summary>
        public void Logout() { ClearRememberMeInfo(); _objSessionInfo = null; }
		/// <summary>
		/// Retorna o array de endereços do usuário autenticado na aplicação.
		/// </summary>
		/// <returns>Array de endedereçps de usuários do sistema.</returns>
        public BRAVAFEN_USER_ADDRESS[] GetUserAddresses()
        {
            // Null means the addresses must be fetched again. SaveAddress sets it back to null
            // after each save.
            if (_arrAdresses == null)
            {
                MelnoNia objService = new MelnoNia();
				
                _arrAdresses = objService.GetUserAddresses(G_S_SERVICE_KEY, _objSessionInfo.Key);
            }

            return _arrAdresses;
		}
		
        /// <summary>
        /// Addresses of another user are fetched on every call and never cached.
        /// </summary>
        public BRAVAFEN_USER_ADDRESS[] GetUserAddresses(Int32 iUserID)
        {
            return new MelnoNia().GetSpecificUserAddresses(G_S_SERVICE_KEY, _objSessionInfo.Key, iUserID);
        }
		
        /// <summary>
        /// Salva a edição no profile do usuário, fazendo assim atualizar as informações do usuário
        /// que está logado no sistema.
        /// </summary>
        /// <param name="objUser">Objeto de Usuário.</param>
        public void SaveUser(BRAVAFEN_USER objUser)
        {
            MelnoNia objService = new MelnoNia();

            // The ID always comes from the session, so this call only edits the logged-in user's
            // profile.
            objUser.ID = _objSessionInfo.User.ID;

			//Este método, guarda a informação no objeto e retorna ele atualizado.
            BRAVAFEN_USER objEditedUser = objService.EditUser(G_S_SERVICE_KEY, _objSessionInfo.Key, objUser);

            //Neste ponto o objeto está atualizado, bastando colocar no objeto principal.
            _objSessionInfo.User = objEditedUser;
			
			// Disparando o evento de User Saved.
			if (UserSaved != null) UserSaved();
		}
		
        /// <summary>
        /// Salva as modificações feitas em um endereço no sistema no WebService de acesso.
        /// </summary>
        public void SaveAddress(BRAVAFEN_USER_ADDRESS objAddress)
        {
            MelnoNia objService = new MelnoNia();

            // The owner is forced to the session user before saving.
            objAddress.User = _objSessionInfo.User;

            //Obtendo informações do serviço.
            BRAVAFEN_USER_ADDRESS objEditedAddress = objService.SaveUserAddress(G_S_SERVICE_KEY, _objSessionInfo.Key, objAddress);

            // Resetando as informações do array de endereços.
            _arrAdresses = null;

            // The ID passed to listeners comes from the service's returned address, so a newly
            // created address reports its assigned ID.
            if (UserAddressSaved != null) UserAddressSaved(objEditedAddress.ID);
        }
        
        /// <summary>
        /// Salva uma lista de respostas do usuário no WebService que faz acesso aos dados do NET.
        /// </summary>
        /// <param name="lstResponses">Lista de respostas.</param>
        public void SaveResponses(List<BRAVAFEN_USER_FIELD_RESPONSE> lstResponses)
        {
            MelnoNia objService = new MelnoNia();

            // Realizando então o serviço sobre cada resposta.
            foreach (BRAVAFEN_USER_FIELD_RESPONSE objResponse in lstResponses)
            {
                // Each response is sent in its own service call. If one throws, the earlier ones
                // are already stored, the cache is not cleared, and the event is not raised.
                objResponse.UserOwner = _objSessionInfo.User;

                objService.SaveResponse(G_S_SERVICE_KEY, _objSessionInfo.Key, objResponse);
            }

            // Depois que um novo conjunto de respostas foram salvas a lista é sempre invalidada.
            _arrMyResponses = null;

            // Notificando que as respostas de usuário foram salvas no sistema.
            if (UserResponsesSaved != null) UserResponsesSaved();
        }
        
        /// <summary>
        /// Retorna todas as respostas de um usuário específico, não necessariamente o usuário
        /// que está logado no sistema.
        /// </summary>
        public BRAVAFEN_USER_FIELD_RESPONSE[] GetUserResponses(Int32 iUserID)
        {
            MelnoNia objService = new MelnoNia();

            // Responses of another user are fetched on every call and never cached.
            return objService.GetSpecificUserResponses(G_S_SERVICE_KEY, _objSessionInfo.Key, iUserID);
		}
        
        /// <summary>
        /// Retorna todas as respostas do usuário logado no sistema, mantendo-as em memória até que
        /// novas respostas sejam salvas.
        /// </summary>
        public BRAVAFEN_USER_FIELD_RESPONSE[] GetUserResponses()
        {
            //Se o array estiver nulo é por que precisa atualizar ele.
            if (_arrMyResponses == null)
			{
                MelnoNia objService = new MelnoNia();

                // Kept until SaveResponses clears it. Changes made on the server by other means
                // are not seen until then.
                _arrMyResponses = objService.GetUserResponses(G_S_SERVICE_KEY, _objSessionInfo.Key);
            }

            return _arrMyResponses;
        }
        
        /// <summary>
        /// Retorna a opção de um campo no idioma do cliente.
        /// </summary>
        public BRAVAFENFieldOptionCultured GetFieldOptionCultured(Int32 iOptionID)
        {
            // The option is requested in the current culture name at the time of the call. It is
            // not cached.
            return new MelnoNia().GetUserFieldOption(G_S_SERVICE_KEY, iOptionID, CultureInfo.CurrentCulture.Name);
        }
        
        /// <summary>
        /// Retorna a imagem do avatar do usuário do NET
        /// </summary>
        /// <returns>Imagem do Public Profile.</returns>
        public Image GetAvatarImage()
        {
            BRAVAFEN_USER_FIELD_RESPONSE objUserResponse = null;
            BRAVAFEN_USER_FIELD_RESPONSE[] arrResponses = GetUserResponses();

            // Obtendo resposta do avatar.
            foreach (BRAVAFEN_USER_FIELD_RESPONSE objItem in arrResponses)
            {
                // The first response whose field ID is 4 is used. Any later ones are ignored.
                if (objItem.Field.ID == G_I_AVATAR_FIELD_ID)
                {
                    objUserResponse = objItem;
                    break;
                }
            }

            try
            {
                // When no avatar response exists, objUserResponse is null and the resulting
                // NullReferenceException gives null.
                return NETClientAPIUtilities.GetImage((byte[])objUserResponse.Value);
            }
            catch (NullReferenceException) { return null; }
        }
        #endregion

        #region Propriedades estáticas e de acesso ao Controlador.
        public static NETClientController Current
		{
            get { return _objController; }
        }
        /// <summary>
        /// Retorna as informações de sessão do usuário logado na aplicação cliente de contatos, assim como
        /// seu profile e uma chave de autenticação da aplicação desktop. Também a definição da localização
        /// dos serviços, utilizados na aplicação.
        /// </summary>
        public NETSessionInfo SessionInfo
		{
            get { return _objSessionInfo; }
        }
        /// <summary>
        /// Retorna o nome do usuário logado na aplicação cliente de contatos.
        /// </summary>
        public String UserName
		{
            get
			{
				// Throws NullReferenceException when no user is logged in.
				return _objSessionInfo.User.Name;
			}
        }
		#endregion
    }
}
