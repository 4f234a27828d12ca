using Pelrevel.BusinessLayer.Model;
using pelrevel.mobile.BusinessLayer.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Pelrevel;
using Pelrevel.BusinessLayer;
using Pelrevel.Helpers;
using Pelrevel.ResX;
using Pelrevel.Models;
using Microsoft.AppCenter.Analytics;
using SQLitePCL;
using SqliteAsync.Services;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using IdentityModel.Client;
using Newtonsoft.Json;
using System.Text;


namespace pelrevel.mobile.BusinessLayer
{
    /// <summary>
    /// Login runs in two steps: fetch the user's services, then verify the credentials against the
    /// preferred service's access number. RSA session encryption and Keycloak token refresh are
    /// optional and switched by settings.
    /// </summary>
    public static class LoginManager
    {
        private static readonly DatabaseService DatabaseService = DatabaseService.Instance;
        private static readonly pelrevel.mobile.Web.RestService Rest = new pelrevel.mobile.Web.RestService();
        /// <summary>
        /// Both switches are read once when the type is first used, so a settings change takes
        /// effect only after a restart.
        /// </summary>
        private static readonly bool encryptAuthEnabled = Pelrevel.CoreSettings.Current.FuncSwitchAsymmetricEncryptionOnOff.Equals("On");
        public static readonly bool keyCloackAuthEnabled = Pelrevel.CoreSettings.Current.FuncSwitchKeycloakAuthOnOff.Equals("On");
        private static readonly HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Counts Keycloak token retries in GetServicesForUser. It is reset only by a successful
        /// KeycloakLogout.
        /// </summary>
        private static int FailuerTokenCount = 0;  //disable the staring page when token request fails multiple times
        private const string GsmService = "GM";
        private const string VoIpService = "TP";
        private const string BroadbandService = "BB";
        private const string IpTvService = "TV";
        /// <summary>
        /// The order is the preference: GM first, TV last. The sort in GetServicesForUser depends
        /// on this order.
        /// </summary>
        private static readonly List<string> ServiceCodePreference = new List<string> { GsmService, VoIpService, BroadbandService, IpTvService };

        /// <summary>
        /// Set by CreateLoginAuthUrl and checked in GetAccessToken. Each new URL replaces it, so a
        /// redirect from an earlier URL no longer matches.
        /// </summary>
        private static string _currentCSRFToken;

        public  const string KeycloakAuthApiEndPoint = "/auth";
        public  const string KeycloakTokenEndPoint = "/token";
        public  const string KeycloakUserInfoEndPoint = "/userinfo";
        public  const string KeycloakLogOutEndPoint = "/logout";
        public class LoginResult
        {
            public int StatusCode { get; set; }
            public int LockOutSeconds { get; set; }
            public string Username { get; set; }
        }

        /// <summary>
        /// This method sends api call for login action. Create new session if the encryptions turns on
        /// if the statuscode is not unauthorized, then send request for first accessNumber available for the username
        /// send request to verify the username passowrd and accessNumber in the next step.
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static LoginResult Login(string username, string password)
        {
            try
            {
                AuthServicesList authServices = GetServicesForUser(username, password);
                List<AuthService> authServiceList = authServices?.AuthServices;
                // GetServicesForUser has already sorted the list, so index 0 is the most preferred
                // service.
                var firstService = authServiceList?.Count > 0 ? authServiceList[0] : null;

                if (firstService != null)
                {
                    var accessNo = firstService.AccessNo;
                    return new LoginResult { StatusCode = Login(username, password, accessNo), Username = username };
                }
                else
                {
                    // With no service, 461 means locked out and 462 means none found. A null list
                    // gives 0 lockout seconds and 462, because a null comparison with 0 is false.
                    return new LoginResult { LockOutSeconds = authServices?.LockOutSeconds ?? 0, StatusCode = (authServices?.LockOutSeconds > 0) ? 461 : 462, Username = username };
                }
            }
            catch (ApiCallFailedException ex)
            {
                // HandleApiCallFail throws for anything but a 401, and that exception leaves this
                // method.
                return new LoginResult {StatusCode = HandleApiCallFail(ex).statusCode, Username = username };
            }
        }

        /// <summary>
        /// This method will send api call to verify the user can login successfully
        /// It passes 3 credentials to server and server returns Auth status success failure or lockdown
        /// 
        /// If the status is success then delete existing login details and associated Auth items.
        /// Save new login details and new Auth status
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="accessNumber">default accessNumber is the first of the most prefered services for this username</param>
        /// <returns></returns>
        public static int Login(string username, string password, string accessNumber)
        {
            // Only the verify call gets the lower-cased username. The stored LoginDetails keep it
            // as typed.
            Auth mAuth = VerifyLoginAsyncRestCall(username.ToLowerInvariant(), password, accessNumber);
            // Null means the token refresh failed and Logout has already run.
            if (mAuth == null)
            {
                return 477;
            }
            // Only a 200 is persisted. The old row is deleted first so exactly one LoginDetails
            // row exists, which KeycloakLogout's SingleOrDefault requires.
            if (mAuth.statusCode == 200)
            {
                //Remove any existing Login details first, this stops conflict
                DatabaseService.DeleteAll(new LoginDetails());

                //Add Login Details to DB
                DatabaseService.AddItem(new LoginDetails()
                {
                    Username = username,
                    Password = password,
                    AccessNumber = accessNumber,
                    KeycloakOfflineToken = SecureStorageHelper.GetAsString(Constants.OfflineToken)
                });

                //Add auth details
                DatabaseService.AddItem(mAuth);
            }
            return mAuth.statusCode;
        }

        /// <summary>
        /// This method wraps api call for verifying user and deal with api fail situation.
        /// the checking for session expire and which the call fails is in the parameter to make sure it only get retried once.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="accessNumber"></param>
        /// <param name="retryOnSessionFailure">token retrying failure</param>
        /// <param name="extendedTimeoutFlag">use the extended timeout for the session and login calls</param>
        /// <returns></returns>
        public static Auth VerifyLoginAsyncRestCall(string username, string password, string accessNumber, bool retryOnSessionFailure = true, bool extendedTimeoutFlag = false)
        {
            String releaseVersion = DependencyService.Get<Pelrevel.VersionManager>().GetVersionName();
            String releaseNumber = CoreSettings.Current.ReleaseNumber;

            String systemLanguage = Helper.GetSystemLanguage();

            // Six colon-joined fields, base64 encoded:
            // user:password:accessNo:version:release:language.
            String credentials = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(username + ":" + password
                + ":" + accessNumber + ":" + releaseVersion
                + ":" + releaseNumber + ":" + systemLanguage));

            // When encrypted, the payload becomes base64("sessionId:" + RSA cipher of the plain
            // payload), using the session's public key.
            if (encryptAuthEnabled)
            {
                try
                {

                    // Key Exchange / Login Session Handshake Step: we need to get the public key from session..
                    Session session = BusinessManager.GetOrStartSession(extendedTimeoutFlag);
                    Helper.Logger.Info("PelrevelApp", "LoginManager - Encrypting auth using session " + session.SessionId);

                    // Handshake ends..

                    //// encrypt the data..
                    String enc_credentials = RSACryptoManager.encrypt(credentials, session?.PublicKey);

                    credentials = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(session?.SessionId + ":" + enc_credentials));

                }
                catch (ApiCallFailedException ex)
                {
                    // Returns an Auth for a 401 code. Any other failure is rethrown by
                    // HandleApiCallFail.
                    return HandleApiCallFail(ex);
                }

            }


            //Start Rest Connection with server
            try
            {
                 Auth firstLoginAuth = Rest.RestCall<Auth>("/auth/login/v1", pelrevel.mobile.Web.RestService.RestMethod.Get, credentials, false, null, false, extendedTimeoutFlag);

                //Api Call Success
                firstLoginAuth.statusCode = 200;

                // The stored version record is replaced only after a successful verify, so it
                // reflects the last build that logged in.
                DatabaseService.DeleteVersionDetails();
                DatabaseService.AddItem<AppVersionsWrapper>(new AppVersionsWrapper { StoreVersion = releaseVersion, ReleaseVersion = releaseNumber });

                return firstLoginAuth;
            }

            catch (ApiCallFailedException ex)
            {
                Auth failedAuthObject = HandleApiCallFail(ex);

                // The recursive call passes false, so an expired session (471) is retried at most
                // once, with a fresh session.
                if ((encryptAuthEnabled) && retryOnSessionFailure == true)
                {
                    if (failedAuthObject.statusCode == 471)
                    {
                        // if session has expired we need to re login..

                        BusinessManager.ClearSession();
                        return VerifyLoginAsyncRestCall(username, password, accessNumber, false);

                    }
                }if(failedAuthObject.statusCode==477)
                {
                    // On 477 the refreshed access token is sent in the password field. This path
                    // runs whether or not encryption is on.
                    password = UpdateAccessToken();
                    // Null comes back when the refresh returns 400. The user is logged out, and
                    // Login maps the null to 477.
                    if (password == null)
                    {
                        Logout();
                        return null;
                    }
                    return VerifyLoginAsyncRestCall(username, password, accessNumber, false);
                }

                return failedAuthObject;

            }

        }


        /// <summary>
        /// The session counts as expired only when a 401 carries the body "471".
        /// </summary>
        private static bool isSessionExpired(ApiCallFailedException ex)
        {
            return isUnauthorized(ex) && contentToInt(ex.HttpMessage) == 471;
        }
        private static bool isUnauthorized(ApiCallFailedException ex)
        {
            if (ex != null && ex.HttpMessage != null)
            {
                return ex.HttpMessage.StatusCode.Equals(System.Net.HttpStatusCode.Unauthorized);
            }
            return false;
        }

        public static bool isBadRequest(ApiCallFailedException ex)
        {
            if (ex != null && ex.HttpMessage != null)
            {
                return ex.HttpMessage.StatusCode.Equals(System.Net.HttpStatusCode.BadRequest);
            }
            return false;
        }


        /// <summary>
        /// Returns -1 when there is no message or the body is not an integer. Reads the body
        /// synchronously.
        /// </summary>
        public static int contentToInt(System.Net.Http.HttpResponseMessage msg)
        {
            int status;
            if (msg == null || !Int32.TryParse(msg.Content.ReadAsStringAsync().Result, out status))
                return -1;
            return status;
        }


        /// <summary>
        /// This is called when Auth status api call has failed. Possible decryption error or lockdown error.
        /// returns the Auth status that is shown to user
        /// </summary>
        /// <param name="ex"></param>
        /// <returns>Auth holding the failure status code</returns>
        private static Auth HandleApiCallFail(ApiCallFailedException ex)
        {
            // Only 401s are mapped. A listed body code passes through, and any other, including
            // -1, becomes 460. Non-401 failures are tracked in App Center and rethrown wrapped.
            if (isUnauthorized(ex))
            {
                switch (contentToInt(ex.HttpMessage))
                {
                    case 460: return new Auth() { statusCode = 460 };
                    case 461: return new Auth() { statusCode = 461 };
                    case 470: return new Auth() { statusCode = 470 };
                    case 471: return new Auth() { statusCode = 471 };
                    case 477: return new Auth() { statusCode = 477 };
                    case 480: return new Auth() { statusCode = 480 };
                    default: return new Auth() { statusCode = 460 };
                }

            }
            else
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Type", "ApiCallFailedException" },
                    { "Reason", "Could not derive Http message." }
                });

                throw new ApiCallFailedException("API exception in Login could not be handled", ex);
            }


        }

        public static AuthServicesList GetServicesForUser(string username, string password, bool retryOnSessionFailure = true, bool retryOnAccessTokenFailure = true)
        {
            //Api call to fetch services

            String systemLanguage = Helper.GetSystemLanguage();

            // Same six-field layout as the verify call, with access number, version and release
            // left empty, e.g. "jo:pw::::en".
            String credentials = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(username + ":" + password
                + ":" + ":" + ":"
                + ":" + systemLanguage));

            if (encryptAuthEnabled)
            {
                // Not inside the try below, so a session failure here goes straight to the caller.
                Session session = BusinessManager.GetOrStartSession(false);

                String enc_credentials = RSACryptoManager.encrypt(credentials, session?.PublicKey);

                credentials = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(session?.SessionId + ":" + enc_credentials));
            }

            AuthServicesList authServices;
            try
            {
                authServices = Rest.RestCall<AuthServicesList>("/auth/services/v1", pelrevel.mobile.Web.RestService.RestMethod.Get, credentials, false, null, true, false);

            }

            //Api call exceptions - wrong token will cause a forbidden which results in HttpMessage = null with an InnerException saying the Http level called failed
            catch (ApiCallFailedException ex)
            {
                //For encrypted agents, when the session has expired, the fetch AccessTokens call will fail with special token back from backend - restart the loginsequence again
                if (encryptAuthEnabled && retryOnSessionFailure && isSessionExpired(ex))
                {
                    BusinessManager.ClearSession();
                    return GetServicesForUser(username, password, false);
                }
                // for keycloakauth , update accesstoken and try catch for request fail and wrong unauthorized response

                else if (keyCloackAuthEnabled && retryOnAccessTokenFailure ==true)
                {
                    // At the limit the user is alerted, signed out of Keycloak and the exception
                    // is rethrown.
                    if (FailuerTokenCount == Constants.FailuerCount)
                    {
                        DependencyService.Get<IDisplayMessage>().ShowAlertMessage(Pelrevel.ResX.AppResources.SignInFailed, Pelrevel.ResX.AppResources.ApiFailure);
                        LoginManager.KeycloakLogout();
                        throw;
                    }
                    FailuerTokenCount++;
                    // A null refresh result means the refresh got a 400. The user is logged out
                    // and the caller gets a null list.
                    password = UpdateAccessToken();
                    if (password == null)
                    {
                        Logout();
                        return null;
                    }
                    else
                        return GetServicesForUser(username, password, false);                    
                }
                //bubble up whatever happened if we've been encrypting and retried session, or just shouldn't retry session.
                throw;
            }

            // The index is taken in the reversed list (TV=0, BB=1, TP=2, GM=3) and sorted
            // descending, so GM comes first. An unknown code gets -1 and goes last. Ties go to the
            // earliest CostingStartDate.
            IEnumerable<AuthService> sortedAuthServices =
               authServices.AuthServices.OrderByDescending(authService => Enumerable.ToList(Enumerable.Reverse(ServiceCodePreference)).IndexOf(authService.ServiceType))
               .ThenBy(authService => authService.CostingStartDate);

            authServices.AuthServices = sortedAuthServices.ToList();

            //Remove any existing service details first, this stops conflict
            DatabaseService.DeleteAll(new AuthServicesList());

            //Add auth details
            DatabaseService.AddItem(authServices);

            return authServices;
        }

        public static void DeleteSession()
        {
            //If Session was encrypted, delete it
            //Don't check result, this might be called on logout when the agent didn't login successfully so wo't have a session
            if (encryptAuthEnabled)
            {
                BusinessManager.EndSession();
            }
        }

        public static void Logout()
        {
            ClearUserData();
            // Navigation is posted to the main thread because callers may run on a background
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                App.GoToLoginPage(false);
            });
        }

        public static void ClearUserData()
        {
            //Remove all user related data from front end
            App.CurrentApp.NotificationsManager.Disable();
            SelfServicePCL.DataLayer.DatabaseLayer.TruncateAllTables();
           StateInformation.Instance.ClearStateInformation();
        }


        /// <summary>
        /// Builds the Keycloak authorization-code URL with a fresh state value on each call.
        /// </summary>
        public static UrlWebViewSource CreateLoginAuthUrl()
        {
            UrlWebViewSource urlSource = new UrlWebViewSource();

            RequestUrl url = new RequestUrl(CoreSettings.Current.KeycloakBaseUrl + KeycloakAuthApiEndPoint);

            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                { "client_id", CoreSettings.Current.KeycloakClientId },
                { "redirect_uri", CoreSettings.Current.KeycloakRedirectUrl }
            };
            // "N" gives 32 hex digits without hyphens.
            _currentCSRFToken = Guid.NewGuid().ToString("N");
            parameters.Add("state", _currentCSRFToken);
            // With fragment mode the code and state come back in the URL fragment, which
            // AuthorizeResponse parses in GetAccessToken.
            parameters.Add("response_mode", "fragment");
            parameters.Add("response_type", "code");
            parameters.Add("scope", Constants.Scopes[3]);
            urlSource.Url = url.Create(parameters);

            return urlSource;
        }

        public static async Task<string> GetAccessToken(string url)
        {
            dynamic responseObject = null;
            TokenResponse tokenResponse = null;

            var response = new IdentityModel.Client.AuthorizeResponse(url);

            string currentState = "";

            // A missing or different state skips the token request and returns null.
            response.Values.TryGetValue("state", out currentState);

            // Verify the state
            if (currentState == _currentCSRFToken)
            {
                // Do something with the code (like turn it into an AccessToken)

                var request = new AuthorizationCodeTokenRequest
                {
                    Address = CoreSettings.Current.KeycloakBaseUrl + KeycloakTokenEndPoint,
                    ClientId = CoreSettings.Current.KeycloakClientId,
                    Code = response.Code,
                    RedirectUri = CoreSettings.Current.KeycloakRedirectUrl,
                };

                try
                {
                    Helper.GenerateAPILog("Get Token", HttpType.Request, request.Address, string.Empty);
                    tokenResponse = await httpClient.RequestAuthorizationCodeTokenAsync(request);
                    Helper.GenerateAPILog("Get Token", HttpType.Response, "[redacted]", request.Address);
                    var userInfoResponse = httpClient.GetUserInfoAsync(new UserInfoRequest
                    {
                        Address = CoreSettings.Current.KeycloakBaseUrl + KeycloakUserInfoEndPoint,
                        Token = tokenResponse?.AccessToken,
                    });
                    Helper.GenerateAPILog("GetUserInfoAsync", HttpType.Response, userInfoResponse, request.Address);
                    // Blocks on the user info call. Any failure in the exchange shows an alert and
                    // returns null.
                    responseObject = JsonConvert.DeserializeObject(userInfoResponse.Result.Raw);                 
                }
                catch (Exception e)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", "Unable to get the access-token", "Ok");
                    return null;
                }
                // The refresh token is kept as the offline token. UpdateAccessToken and
                // KeycloakLogout use it, and Login copies it into LoginDetails.
                SecureStorageHelper.Set(Constants.KeycloakUserId, responseObject.sub.ToString());
                SecureStorageHelper.Set(Constants.KeycloakUserName, responseObject.email.ToString());
                SecureStorageHelper.Set(Constants.OfflineToken, tokenResponse?.RefreshToken);
                return tokenResponse?.AccessToken;
            }
            return null;
        }
        /// <summary>
        /// This loginmanager method updates the access token and returns it.
        /// On any service call, if the stored-AccessToken is found to have expired, 
        /// UpdateAccessToken is called to fetch the updated access token and response is returned to make further service call.
        /// </summary>
        /// <returns></returns>
        public static string UpdateAccessToken()
        {
            try
            {          

                var request = new RefreshTokenRequest
                {
                    Address = CoreSettings.Current.KeycloakBaseUrl + KeycloakTokenEndPoint,
                    ClientId = CoreSettings.Current.KeycloakClientId,
                };

                DatabaseService databaseService = DatabaseService.Instance;
                IEnumerable<LoginDetails> lis = databaseService.GetAllItems<LoginDetails>();
                string offlineToken = SecureStorageHelper.GetAsString(Constants.OfflineToken);
                // Refresh uses the offline token from secure storage, not the one in LoginDetails.
                request.RefreshToken = offlineToken;
                Helper.GenerateAPILog("GET RefreshToken", HttpType.Request, request.Address, string.Empty);
                var refreshRes = httpClient.RequestRefreshTokenAsync(request);
                // A 400 means the offline token is no longer accepted. Callers treat null as "log
                // out".
                if (refreshRes.Result.HttpStatusCode.Equals(HttpStatusCode.BadRequest))
                    return null;
                Helper.GenerateAPILog("It is the updated token", HttpType.Response, "[redacted]", request.Address);
                // After a successful refresh the stored session-expired flag is reset to "false".
                SecureStorageHelper.Set(Constants.SessionExpired, "false");

                return refreshRes.Result.AccessToken;
            }
            catch (ApiCallFailedException ex)
            {
                return ex.ToString();
            }
        }
        /// <summary>
        /// Method to empty the user data and to navigate to login page.
        /// </summary>
        /// <param name="isBiometricCancel"></param>
        public static void KeycloakLogout(bool isBiometricCancel = false)
        {
            var jwtPayloadEntries = new Dictionary<string, string>
                 {
                     { "grant_type", "password" },
                     { "client_id",  CoreSettings.Current.KeycloakClientId }
                 };

            // Prefers the token saved with the login. SingleOrDefault throws if more than one
            // LoginDetails row exists. Secure storage is the fallback.
            var LogOutRequestToken = LoginManager.DatabaseService.GetAllItems<LoginDetails>().Select(x => x.KeycloakOfflineToken).SingleOrDefault();
            if(string.IsNullOrEmpty(LogOutRequestToken) && SecureStorageHelper.GetAsString(Constants.OfflineToken) != null)
            {
                LogOutRequestToken = SecureStorageHelper.GetAsString(Constants.OfflineToken);
            }
            jwtPayloadEntries.Add("refresh_token",LogOutRequestToken);

            var jwtPayload = new FormUrlEncodedContent(jwtPayloadEntries);
            Helper.GenerateAPILog("Post", HttpType.Request, $"{CoreSettings.Current.KeycloakBaseUrl}{KeycloakLogOutEndPoint}{jwtPayload}", string.Empty);
            HttpResponseMessage result = null;
            try
            {
                // Network errors surface from .Result as AggregateException, leaving result null.
                result = httpClient.PostAsync(CoreSettings.Current.KeycloakBaseUrl + KeycloakLogOutEndPoint, jwtPayload).Result;
            }
            catch (AggregateException)
            {
                // No answer: the sign-out failed, and the data is cleared below all the same.
            }
            Helper.GenerateAPILog("Post", HttpType.Response, $"{CoreSettings.Current.KeycloakBaseUrl}/logout: {result}", CoreSettings.Current.KeycloakBaseUrl + KeycloakLogOutEndPoint);

            // Only a successful sign-out resets the retry counter and removes the offline token.
            if (result != null && result.IsSuccessStatusCode)
            {
                LoginManager.FailuerTokenCount = 0;
                if (SecureStorageHelper.GetAsString(Constants.OfflineToken) != null)
                {
                    SecureStorageHelper.Remove(Constants.OfflineToken);
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {                         
                    DependencyService.Get<IDisplayMessage>().ShowToastMessage(AppResources.SignOutFailure, Message.MessageType.Error);
                });
            }

            // User data is cleared and the login page shown whether or not sign-out succeeded.
            LoginManager.ClearUserData();
            Device.BeginInvokeOnMainThread(() =>
            {
                App.GoToLoginPage(isBiometricCancel);
            });
        }


    }
}
