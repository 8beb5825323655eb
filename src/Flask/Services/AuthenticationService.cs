/*
 * Drives sign-in, licensing and factory reset for a connected device over its HTTP API, and writes
 * every outcome into the shared device context service: user, activation state, device presence,
 * license and user list, plus its notification channel. Requests arrive either as direct calls or
 * as authentication events, which the constructor subscribes to and OnAuthenticate dispatches by
 * action. Each operation builds its own HTTP client and API client and logs its progress. Most
 * failures become a false or null result plus a notification instead of an exception. Successful
 * logins are saved under one fixed generic target in the OS credential store, so
 * AuthenticateWithCredentials can replay them later. Activation chains the license POST,
 * Authenticate, CheckSetup and GetDeviceLicense in that order.
 */
using MelmeZo.Config;
using MelmeZo.Flask.Config;
using MelmeZo.Events.EventArgs;
using MelmeZo.Helpers;
using MelmeZo.Models;
using CredentialManagement;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelmeZo.Services;
using DRARIDEXFlaskClient;
using User = MelmeZo.Models.User;
using License = MelmeZo.Models.License;

namespace MelmeZo.Flask.Services;
public partial class AuthenticationService : IAuthenticationService
{
   /// <summary>
   /// The shared state sink: this class keeps no session state of its own, and every method reports
   /// its results by writing here.
   /// </summary>
   private readonly IDeviceContextService deviceContextService;
   public AuthenticationService(IDeviceContextService deviceContextService)
   {
      this.deviceContextService = deviceContextService;
      // Subscribing here means events raised on the context are handled from construction on. The
      // handler is never removed in this class, so the subscription lasts as long as the event
      // source.
      this.deviceContextService.AuthenticationEvent.AuthenticationEventHandler += OnAuthenticate;
   }

   /// <summary>
   /// The one target name under which a generic credential is saved, loaded and deleted.
   /// SaveCredential, AuthenticateWithCredentials and Deauthenticate all address the same entry
   /// through it.
   /// </summary>
   public const string CredentialTarget = "DRARIDEXUserAuthFlask";

   /// <summary>
   /// Registers this machine with the license endpoint using the email and token, then signs in
   /// with the id and password the device returns. Returns true once the awaited work finishes
   /// without an ApiException; an ApiException resets the activation state and user and returns
   /// false.
   /// </summary>
   public async Task<bool> ActivateLicense(string email, string token, string nickname) { 
      // The machine name is sent both as the machine name and as the custom field, while the
      // caller's nickname becomes the friendly name.
      var license = new LicenseRegisterRequest()
      {
         Email = email,
         Operating_system = WindowHelpers.FriendlyName(Environment.OSVersion),
         Friendly_name = nickname,
         Machine_name = Environment.MachineName,
         Custom = Environment.MachineName,
         Token = token,
      };

      Log.Information("Beginning license activation with object: " + license.ToString() );

      try
      {
         using (var httpClient = HttpClient.GetHttpClient())

         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);
            await Task.Run(async () => {
               // Set before the POST so observers can show that activation is running; only the
               // ApiException handler below moves it back to False.
               deviceContextService.ActivatedState = ActivatedEnum.InProgress;

               // The response carries the new user's Guid id and password, which become the login
               // credentials passed to Authenticate below.
               var login = await client.LicensePOSTAsync(license);

               Log.Information("Successfully POSTed license, recieved user: " + login.Id);

               var user = new User();
               user.UserName = login.Id.ToString();
               user.AuthToken = login.Password;

               // The steps after this pause run in a fixed order: Authenticate stores and persists
               // the user, CheckSetup sets ActivatedState to True once health reports licensed,
               // and GetDeviceLicense stores the license record in the context.
               await Task.Delay(5000);

               await Authenticate(login.Id.ToString(), login.Password);
               await CheckSetup();
               await GetDeviceLicense();

               Log.Information("Device Activation is successful.");

               deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Your Draridex device has been successfully activated.");


            });
         }

         return true;
      }
      catch (ApiException e)
      {
         Log.Error("Failed to activate device: " + e.ToString());
         // Undoes the InProgress state set inside the task and drops any user that Authenticate
         // may already have stored.
         deviceContextService.ActivatedState = ActivatedEnum.False;
         deviceContextService.User = null;

         deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Activation has failed. Make sure your token is entered correctly.");
         return false;
      }
   }

   /// <summary>
   /// Opens a device session with the login parsed as a Guid and the password. On success it puts a
   /// User into the context, with the password as AuthToken, and persists the pair. A login that is
   /// not a Guid makes Guid.Parse throw; the general handler catches it, clears the user and
   /// returns false.
   /// </summary>
   public async Task<bool> Authenticate(string login, string password)
   {
      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);
            var userLogin = new Login() { Id = Guid.Parse(login), Password = password };
            Log.Information("Beginning username/password auth with user: " + userLogin.Id.ToString());

            await client.SessionPOSTAsync(userLogin);

            var user = new User() { AuthToken = password, UserName = login };
            Log.Information("Successful username/password auth with user: " + user.UserName);

            // The context user is set only after SessionPOSTAsync has completed, so a failed login
            // never leaves a user behind.
            deviceContextService.User = user;

            // SaveCredential catches its own errors, so a failure to store the pair still returns
            // true here.
            SaveCredential(login, password);
            
            return true;
         }


      }
      catch (Exception e)
      {
         Log.Error("Failed to authenticate user: " + e.ToString());
         deviceContextService.User = null;
         return false;
      }
   }

   /// <summary>
   /// Replays the stored credential through Authenticate. If no entry exists under the target, it
   /// returns false without contacting the device and leaves the context user untouched.
   /// </summary>
   public async Task<bool> AuthenticateWithCredentials()
   {
      bool success;

      try
      {
         using (var credential = new Credential())
         {
            credential.Target = CredentialTarget;
            credential.Type = CredentialType.Generic;

            if (!credential.Exists())
            {
               Log.Error("Could not find any stored credentials");
               return false;
            }

            credential.Load();
            // The context shows no user while the stored login is being tried; Authenticate sets
            // it again only on success.
            deviceContextService.User = null;

            Log.Information("Found user credentials, beginning authentication...");
            success = await Authenticate(credential.Username, credential.Password);
            credential.Dispose();
            
            return success;
         }
      }

      catch (ApiException)
      {
         deviceContextService.User = null;
         return false;
      }
   }

   /// <summary>
   /// Polls the health endpoint up to ten times, then branches on its Licensed flag. If the device
   /// is licensed and a session user exists, it marks the device activated with that user id. If
   /// licensed but there is no session user, it first tries the stored credentials and then marks
   /// it activated. If unlicensed, it sets ActivatedState to False and returns false.
   /// </summary>
   public async Task<bool> CheckSetup()
   {

      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);

            Health? health = null;

            // Attempts are numbered 0 through 9 and run back to back, with no delay between them.
            var attemptsSeries = Enumerable.Range(0,10);

            try
            {
               await Task.Run(async () => {
                  foreach (var i in attemptsSeries)
                  {
                     try
                     {
                        Log.Information("Attempting initialization with /health, attempt: " + i.ToString());

                        // The first successful response sets DevicePresent and leaves the loop
                        // through the return below. That return exits only the lambda, not
                        // CheckSetup, and health keeps the response.
                        health = await client.HealthAsync();
                        deviceContextService.DevicePresent = true;

                        Log.Information("Initialization successful at attempt: " + i.ToString());

                        return;
                     }
                     catch (Exception e)
                     {
                        // Example: failures on attempts 0 through 8 are logged and the loop moves
                        // on. A failure on attempt 9 throws, and the bare catch below turns that
                        // into DevicePresent false, a notification and a false result.
                        if (i >= 9)
                        {
                           Log.Error("Initialization has timed out after " + i.ToString() + " attempts");
                           throw new Exception();
                        }
                        Log.Error("Initialization attempt " + i.ToString() + " not successful. Message: " + e.ToString());
                     }
                  }
               });
               
            }
            catch
            {
               deviceContextService.DevicePresent = false;
               deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Could not find a connected Draridex device.");
               return false;
            }
           

            // health is non-null here, because the lambda can only end normally through the
            // successful return.
            if (health.Licensed)
            {

               // GetCurrentUser returns null both when no session exists and when the request
               // fails, so both cases take the stored-credentials path.
               var user = await GetCurrentUser();

               if (user != null)
               {
                  Log.Information("A user with the id " + user.ID + " is currently authenticated.");
                  deviceContextService.ActivatedState = ActivatedEnum.True;
                  // Only UserName is filled in; AuthToken stays unset because the session was
                  // found without a password.
                  deviceContextService.User = new User() { UserName = user.ID };
                  return true;
               }

               Log.Information("No current user found. Falling back to stored credentials");

               // ActivatedState is set to True below whatever this returns, because here
               // activation follows the device's license flag rather than the sign-in result.
               await AuthenticateWithCredentials();

               Log.Information("A user is now signed in. Activated switching to true.");

               deviceContextService.ActivatedState = ActivatedEnum.True;
               return true;

            }
            else
            {
               Log.Information("The device is not licensed. Activated set to false.");
               deviceContextService.ActivatedState = ActivatedEnum.False;
               return false;
            }
   
         }
      }
      catch (ApiException e) {
         // Reached by an ApiException raised outside the polling loop, which is treated the same
         // as an absent device.
         Log.Error("There was an error during setup. The message is: " + e.ToString());
         deviceContextService.DevicePresent = false;

         deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Could not find a connected Draridex device.");

         return false;
      }
     

   }

   /// <summary>
   /// Signs out by deleting the stored user on the device, removing the local credential, clearing
   /// the context user and raising a CheckSetup event. Without a stored credential it only clears
   /// the context user. Any failure is logged and notified, and nothing is thrown.
   /// </summary>
   public async Task Deauthenticate()
   {

      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);

            using (var credential = new Credential())
            {
               credential.Target = CredentialTarget;
               credential.Type = CredentialType.Generic;

               Log.Information("Attempting to sign out user...");

               if (!credential.Exists())
               {
                  Log.Error("No stored credentials were found. Unable to properly sign out.");
                  deviceContextService.User = null;
                  return;
               }

               credential.Load();
               // The remote delete comes before the local delete. If the request throws, the
               // stored credential and the context user are both kept.
               await client.UsersDELETE2Async(credential.Username);
               credential.Delete();

               deviceContextService.User = null;

               deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Signed out successfully.");

               // Raising CheckSetup through the event loops back into OnAuthenticate on this
               // instance, and into any other subscribers, so health and activation state are read
               // again after sign-out.
               deviceContextService.AuthenticationEvent.CreateEvent(AuthenticationAction.CheckSetup, null, null);

               Log.Information("User successfully signed out.");

               return;

            }
         }
      }
      catch (Exception e)
      {
         Log.Error("There was an unexpected error signing out the user. Perhaps there are auth problems. Message: " + e.ToString());
         deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Failed to sign out of your Draridex device.");
      }
      


   }

   /// <summary>
   /// Maps the current session onto a UserInfo. The machine name fills both DeviceName and
   /// Nickname, and a missing last login becomes the current local time. Any exception gives null.
   /// </summary>
   public async Task<UserInfo?> GetCurrentUser()
   {
      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);

            Log.Information("Attempting to retrieve current user...");
            var user = await client.SessionGETAsync();

            Log.Information("Successfully retrieved current user: " + user.Id.ToString());

            return new UserInfo()
            {
               DeviceName = user.Machine_name,
               ID = user.Id.ToString(),
               Nickname = user.Machine_name,
               OperatingSystem = user.Operating_system,
               DateCreated = user.Created,
               DateLastLoggedIn = user.Last_login == null ? DateTime.Now : (DateTime)user.Last_login,
            };
         }

        
      }
      catch (Exception e)
      {
         Log.Error("Retrieving current user failed. Message: " + e.ToString());
         return null;
      }

      
   }

   /// <summary>
   /// Fetches the current user first, so each listed user can be flagged by comparing id strings.
   /// If the current user is unknown, every IsCurrentUser flag is false. On failure it returns an
   /// empty list, never null.
   /// </summary>
   public async Task<List<UserInfo>> GetUsers()
   {

      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);
            var currentUser = await GetCurrentUser();

            Log.Information("Attempting to retrieve list of users...");
            var users = await client.UsersAllAsync();

            var userInfos = new List<UserInfo>();

            foreach (var user in users)
            {
               userInfos.Add(new UserInfo()
               {
                  DeviceName = user.Machine_name,
                  ID = user.Id.ToString(),
                  Nickname = user.Machine_name,
                  IsCurrentUser = currentUser == null ? false : user.Id.ToString() == currentUser.ID,
                  OperatingSystem = user.Operating_system,
                  DateCreated = user.Created,
                  DateLastLoggedIn = user.Last_login == null ? DateTime.Now : (DateTime)user.Last_login,
               });
         }

         Log.Information("Successfully fetched users: " + userInfos.ToString());

         return userInfos;


         }

         

         
      }
      catch (Exception e)
      {
         Log.Error("Failed to fetch the list of users with message:" + e.ToString());
         return new List<UserInfo>();
      }
      

      
   }

   /// <summary>
   /// Reads the device license, builds a License whose Details map holds "licensed" as "true" or
   /// "false", and stores it in the context. On an ApiException it stores and returns a record with
   /// only Valid false, so the returned License is never null on either path.
   /// </summary>
   public async Task<(bool Result, License? License)> GetDeviceLicense()
   {
      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);

            Log.Information("Attempting to fetch device license information...");
            var license = await client.LicenseGETAsync();

            var licenseRecord = new License()
            {
               Details = new Dictionary<string, string>()
               {
                  { "licensed", license.Licensed ? "true" : "false" },
               },
               Valid = license.Licensed,
               TrustedName = license.TrustedName,
               FriendlyName = license.FriendlyName
            };

            deviceContextService.License = licenseRecord;

            Log.Information("Successfully fetched device license: " + licenseRecord.ToString());

            return (true, licenseRecord);
         }


        
      }
      catch (ApiException e)
      {
         Log.Information("Could not fetch device license. This is not necessarily a problem, but the message is: " + e.ToString());
         var licenseRecord = new License()
         {
            Valid = false
         };

         // The context license is replaced on failure too, so an earlier valid record does not
         // survive a failed read.
         deviceContextService.License = licenseRecord;

         return (false, licenseRecord);

      }

      
   }
   /// <summary>
   /// Removes the license on the device, then refreshes the context so it reflects the unlicensed
   /// state. Only an ApiException from the delete call gives false; the refresh calls report their
   /// own failures through the context.
   /// </summary>
   public async Task<bool> DeleteLicense()
   {
      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);

            Log.Information("Attempting to delete device license...");
            await client.LicenseDELETEAsync();
            Log.Information("Successfully deleted device license.");
         }

         // Runs after the using block, so the delete's client is already disposed. CheckSetup then
         // sets ActivatedState to False once health stops reporting licensed.
         await GetDeviceLicense();
         await CheckSetup();

         deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "The license of your Draridex device has been deactivated.");
         return true;
      }
      catch (ApiException e)
      {
         Log.Error("Deleting the device license has failed with the message: " + e.ToString());
         deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Failed to deactivate the license of your Draridex device.");
         return false;
      }
   }

   /// <summary>
   /// Creates a device user from the given token id (parsed as a Guid) and token, then logs in with
   /// the id and password that the device returns. It stores those credentials and places the user
   /// in the context. Any failure, including a username that is not a Guid, clears the user and
   /// sends a notification.
   /// </summary>
   public async Task RegisterUser(string username, string password, string nickname)
   {

      try
      {
         using (var httpClient = HttpClient.GetHttpClient())

         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);

            var userCreation = new UserCreation()
            {
               Token = password,
               Token_id = Guid.Parse(username),
               Machine_name = Environment.MachineName,
               Operating_system = WindowHelpers.FriendlyName(Environment.OSVersion),
               Custom = nickname,
            };

            Log.Information("Attempting to register new user...");

            var user = await client.UsersPOSTAsync(userCreation);

            Log.Information("User POSTed successfully. Attempting to create session...");

            // The object returned by registration is passed straight in as the session body, so
            // the credentials the device issued are the ones that log in.
            await client.SessionPOSTAsync(user);


            var authdUser = new User()
            {
               UserName = user.Id.ToString(),
               AuthToken = user.Password,
            };

            Log.Information("User session created successfully. User registration is complete.");

            // The credentials issued by the device are persisted, not the token the caller passed
            // in.
            SaveCredential(user.Id.ToString(), user.Password);
            deviceContextService.User = authdUser;

            deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Signed in successfully.");
               
         }
            
           
         
      }
      catch (Exception e)
      {
         Log.Error("Failed to register new user with message: " + e.ToString());
         deviceContextService.User = null;
         deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Unable to sign in to this Draridex device. Make sure your token is entered correctly.");
      }
     


   }

  
   /// <summary>
   /// Deletes a device user by its id string. Errors are only logged and notified, and the context
   /// is not touched here; OnAuthenticate refreshes AllUsers afterwards.
   /// </summary>
   public async Task DeleteUser(string username)
   {
      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);

            Log.Information("Attempting to delete user: " + username);

            await client.UsersDELETE2Async(username);

            Log.Information("Successfully deleted user: " + username);
         }

         
      }
      catch (Exception e)
      {
         Log.Error("Deleting the user has failed with the message: " + e.ToString());
         deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Unable to sign in to this Draridex device. Make sure your token is entered correctly.");
      }
   }

   /// <summary>
   /// Requests a data purge without a token. Only on success is the device marked as not present,
   /// together with the reboot notice; a failure leaves DevicePresent unchanged.
   /// </summary>
   public async Task AutomaticReset()
   {
      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);
            Log.Information("Attempting to automatically factory reset...");
            await client.PurgeDataAutomaticAsync();
            deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Factory reset has succeeded. Please reboot your device.");
            deviceContextService.DevicePresent = false;

            Log.Information("Automatic factory reset successful. Woohoo");
         }


          
        
      }
      catch (Exception e)
      {
         Log.Error("Automatic factory reset has failed with the error message: " + e.ToString());
         deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Factory reset has failed.");
      }
      


   }

   /// <summary>
   /// Same flow as AutomaticReset, except that the purge request carries the caller's reset token.
   /// </summary>
   public async Task ManualReset(string token)
   {
      try
      {
         using (var httpClient = HttpClient.GetHttpClient())
         {
            var client = new Client(ApiPaths.DeviceURI, httpClient);
            Log.Information("Attempting to manually factory reset...");
            await client.PurgeDataManualAsync(new ManualPurgeRequest()
            {
               Token = token,
            });
            deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Factory reset has succeeded. Please reboot your device.");
            deviceContextService.DevicePresent = false;

            Log.Information("Manual factory reset successful. Woohoo");
         }


      }
      catch (Exception e)
      {
         Log.Error("Manual factory reset has failed with the error message: " + e.ToString());
         deviceContextService.NotificationEvent.Notify(NotificationLevel.Application, "Factory reset has failed. Please make sure your reset token is valid.");
      }
      



   }

   /// <summary>
   /// Saves the pair under the shared target with LocalComputer persistence, which keeps it across
   /// logon sessions of this user on this machine. Errors are logged and swallowed, so callers'
   /// results do not depend on storage.
   /// </summary>
   private void SaveCredential(string username, string password)
   {
      try
      {
         var credential = new Credential(username, password, CredentialTarget, CredentialType.Generic);
         credential.PersistanceType = PersistanceType.LocalComputer;
         credential.Save();
      }
      catch
      {
         Log.Error("There was an error saving credentials. This is a pretty serious problem.");
      }
      
   }

   /// <summary>
   /// An async void handler, so whoever raises the event does not wait for the workflow to finish.
   /// Each action runs one workflow, and some follow it with a refresh.
   /// </summary>
   private async void OnAuthenticate(object? sender, AuthenticationEventArgs args)
   {
      switch (args.Action)
      {
         case AuthenticationAction.Authenticate:
         {
            // The login comes from User.UserName and the password from the separate Password
            // field.
            if (args.User == null || args.Password == null)
            {
               deviceContextService.NotificationEvent.Notify(NotificationLevel.Exception, "Tried to authenticate but username and/or password missing.");
               break;
            }
            await Authenticate(args?.User?.UserName ?? string.Empty, args?.Password ?? string.Empty);
            break;
         }
         case AuthenticationAction.Deauthenticate:
         {
            await Deauthenticate();
            break;
         }
         case AuthenticationAction.RegisterUser:
         {
            if (args.User == null || args.Password == null)
            {
               deviceContextService.NotificationEvent.Notify(NotificationLevel.Exception, "Tried to authenticate but username and/or password missing.");
               break;
            }
            // The user's AuthToken, not its UserName, is passed as the registration username,
            // which RegisterUser parses as the token id Guid. DeviceName becomes the nickname.
            await RegisterUser(args?.User?.AuthToken ?? string.Empty, args?.Password ?? string.Empty, args?.User?.DeviceName ?? string.Empty);
            break;
         }
         case AuthenticationAction.Autoauthenticate:
         {
            await AuthenticateWithCredentials();
            break;
         }

         case AuthenticationAction.CheckLicense:
            {
               await GetDeviceLicense();
               break;
            }

         case AuthenticationAction.CheckSetup:
            {
               // CheckSetup handles its own failures. This catch also marks the device absent for
               // any exception it still lets through.
               try
               {
                  await CheckSetup();
                  break;
               }
               catch
               {
                  deviceContextService.DevicePresent = false;
                  break;
               }
               
            }

         case AuthenticationAction.ActivateLicense:
            {
               // UserName carries the email, AuthToken the activation token and DeviceName the
               // nickname; activation goes ahead only when the AuthToken is not empty.
               if (args.User == null || args.User.AuthToken == string.Empty)
               {
                  deviceContextService.NotificationEvent.Notify(NotificationLevel.Exception, "Missing information needed to activate license");
                  break;

               }
               else
               {
                  deviceContextService.NotificationEvent.Notify(NotificationLevel.Exception, "Activating your Draridex device...");
                  await ActivateLicense(args?.User?.UserName ?? string.Empty, args?.User?.AuthToken ?? string.Empty, args?.User?.DeviceName ?? string.Empty);
               }
               break;
            }
         case AuthenticationAction.DeactivateLicense:
            {
               await DeleteLicense();
               break;
            }

         case AuthenticationAction.ListUsers:
            {
               // GetUsers returns an empty list on failure, so AllUsers is cleared rather than
               // left stale.
               deviceContextService.AllUsers = await GetUsers();
               break;
            }

         case AuthenticationAction.DeleteUser:
            {
               await DeleteUser(args.User.UserName);
               // The list is fetched again whether or not the delete succeeded, so AllUsers always
               // matches what the device reports.
               deviceContextService.AllUsers = await GetUsers();
               break;
            }

         case AuthenticationAction.AutomaticReset:
            {
               await AutomaticReset();
               break;
            }

         case AuthenticationAction.ManualReset:
            {
               // The event's Password field carries the reset token.
               await ManualReset(args.Password);
               break;
            }
      }
   }
}
