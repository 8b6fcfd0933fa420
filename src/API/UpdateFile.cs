/*
 * Describes one manifest entry: a relative file path and its version string.
 */
namespace GarroVan.API
{
    public class UpdateFile
    {
        public string path { get; set; }
        public string  version { get; set; }
    }
}
