/*
 * Wraps one ResourceManager over this assembly's string resources and returns entries by name for
 * the current UI culture; GetString yields null for absent names.
 */
using System.Resources;
using System.Reflection;

namespace Cyrofen.GoldenGate.Share.PublishVimeo
{
    public static class ResourceLoader
    {
        #region Fields
        private static ResourceManager _rm = new ResourceManager("PublishVimeo.Resources.Strings", Assembly.GetExecutingAssembly());
        #endregion

        #region Methods
        public static string LoadString(string ID)
        {
            return _rm.GetString(ID);
        }

        public static object LoadObject(string ID)
        {
            return _rm.GetObject(ID);
        }
        #endregion
    }    
}
