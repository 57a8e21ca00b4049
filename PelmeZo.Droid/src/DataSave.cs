[assembly: Xamarin.Forms.Dependency(typeof(PelmeZo.Droid.DataSave))]
namespace PelmeZo.Droid
{
    using System;
    using System.IO;

    /// <summary>
    /// Class for saving session key between app sessions
    /// </summary>
    public class DataSave : IDataSave
    {
        /// <summary>
        /// Set login status
        /// </summary>
        /// <param name="isLogged">Value to save</param>
        public void SetLoginStatus(int isLogged)
        {
            // Each flag lives in its own file under the app's personal folder; the write replaces
            // the whole file, so the last value saved wins.
            string personal = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string filename = Path.Combine(personal, "is_logged.txt");
            File.WriteAllText(filename, isLogged.ToString());
        }

        /// <summary>
        /// Get login status
        /// </summary>
        /// <returns>login status</returns>
        public int GetLoginStatus()
        {
            // A missing, empty or unparsable file all read as 0, so a first launch counts as not
            // logged in.
            try
            {
                string personal = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string filename = Path.Combine(personal, "is_logged.txt");
                // Convert.ToInt16 throws for text outside -32768..32767, which the catch also
                // turns into 0.
                return Convert.ToInt16(File.ReadAllText(filename));
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Set waiting for registration code status
        /// </summary>
        /// <param name="isWaitingForActivation">status to set</param>
        public void SetWaitingForRegistartionCode(int isWaitingForActivation)
        {
            string personal = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string filename = Path.Combine(personal, "rcode.txt");
            File.WriteAllText(filename, isWaitingForActivation.ToString());
        }

        /// <summary>
        /// Get waiting for registration code
        /// </summary>
        /// <returns>waiting for registration code status</returns>
        public int GetWaitingForRegistartionCode()
        {
            // Same fallback as the login status: with no rcode.txt yet the app is not waiting for
            // a code.
            try
            {
                string personal = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string filename = Path.Combine(personal, "rcode.txt");
                return Convert.ToInt16(File.ReadAllText(filename));
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Set session key
        /// </summary>
        /// <param name="key">Value to save</param>
        public void SetSessionKey(string key)
        {
            // The key is written as is; a null key writes an empty file, and the next read returns
            // an empty string rather than "0".
            string personal = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string filename = Path.Combine(personal, "sessionkey.txt");
            File.WriteAllText(filename, key);
        }

        /// <summary>
        /// Get session key
        /// </summary>
        /// <returns>session key string</returns>
        public string GetSessionKey()
        {
            // Returns "0" when the file cannot be read, so callers can treat "0" as no session
            // key.
            try
            {
                string personal = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string filename = Path.Combine(personal, "sessionkey.txt");
                return File.ReadAllText(filename);
            }
            catch (Exception e)
            {
                return "0";
            }
        }
    }
}
