/*
 * Describes one user account entry with device, nickname, ID, operating system and a current-user
 * flag.
 */
namespace MelmeZo.Models;
    public class UserInfo
    {
        public string DeviceName {get;set;} = string.Empty;
        public string Nickname { get;set;} = string.Empty;
        public string ID { get;set;} = string.Empty;
        public bool IsCurrentUser { get;set;} = false;
        public string OperatingSystem { get; set;} = string.Empty;
        /// <summary>
        /// Both dates default to the local time at which the object is built.
        /// </summary>
        public DateTime DateCreated { get;set;} = DateTime.Now;
        public DateTime DateLastLoggedIn { get;set;} = DateTime.Now;
    }
