/*
 * Enumerations of stage positions and image formats used in stage rendering.
 */
namespace Pridavex.ServiceDesk
{

    public enum StageType
    {
        Begin,
        Middle,
        End
    }

    public enum ImageType
    {
        PNG, GIF, JPEG
    }
}
