using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
 

namespace BubbleBreaker
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedResources
    {
        public LocalizedResources() { }

        /// <summary>
        /// Provides access to our strongly typed strings that match our 
        /// stings that are in our resource file. Will return miss spells if 
        /// out of sync.
        /// </summary>
        public TextStrings LocalizedStrings
        {
            // Every LocalizedResources instance hands out the same static TextStrings object, so
            // bindings to it share one set of strings.
            get { return s_strings; }
        }

        #region Fields

        // Static objects to avoid multiple instantiations of frequently use objects.
        static TextStrings s_strings = new TextStrings();

        #endregion
    }
}
