/*
 * Serializable record of one music entry: id, name, artist and koreo.
 */
namespace DALVILIO
{
    [System.Serializable]
    public class MusicDefinition
    {
        public int id;
        public string name;
        public string artist;

        public string koreo;
    }
}
