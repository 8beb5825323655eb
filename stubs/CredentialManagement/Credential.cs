// Stand-in for the CredentialManagement package (the Windows credential store), which NuGet does not
// serve here: each target is kept in a file under the user's local application data, so a saved
// sign-in survives a restart.
namespace CredentialManagement
{
    public enum CredentialType
    {
        Generic
    }

    public enum PersistanceType
    {
        LocalComputer
    }

    public class Credential : IDisposable
    {
        public Credential()
        {
        }

        public Credential(string username, string password, string target, CredentialType type)
        {
            Username = username;
            Password = password;
            Target = target;
            Type = type;
        }

        public string Target { get; set; } = string.Empty;
        public CredentialType Type { get; set; } = CredentialType.Generic;
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public PersistanceType PersistanceType { get; set; }

        /// <summary>
        /// Unlike the real package, which writes to the Windows credential store and honours
        /// PersistanceType, this stub stores the username and password as two text lines in a file
        /// and never reads PersistanceType.
        /// </summary>
        private string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CredentialManagement", Type + "-" + Target);

        public bool Exists()
        {
            return File.Exists(FilePath);
        }

        public bool Load()
        {
            if (!Exists())
            {
                return false;
            }

            string[] lines = File.ReadAllLines(FilePath);
            Username = lines[0];
            Password = lines[1];
            return true;
        }

        public bool Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.WriteAllLines(FilePath, new[] { Username, Password });
            return true;
        }

        public bool Delete()
        {
            if (!Exists())
            {
                return false;
            }

            File.Delete(FilePath);
            return true;
        }

        public void Dispose()
        {
        }
    }
}
