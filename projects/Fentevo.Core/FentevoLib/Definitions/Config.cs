using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Process-wide defaults shared by all users of this library; the dictionaries are static and
    /// mutable.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Key - lowercase name of product (e.g. "ae2.0"). Value - PNG image as bytes array.
        /// </summary>
        public static Dictionary<string, byte[]> DefaultKeypadImages = new Dictionary<string, byte[]>();
        /// <summary>
        /// Key - lowercase name of product (e.g. "ae2.0"). Value - WAV sound as bytes array.
        /// </summary>
        public static Dictionary<string, byte[]> DefaultKeypadSounds = new Dictionary<string, byte[]>();
        /// <summary>
        /// Default either way of transporting event from controller between SL and CS 
        /// </summary>
        public static int SaveControllerEventTimeout = 10000;// in miliseconds
    }
}
