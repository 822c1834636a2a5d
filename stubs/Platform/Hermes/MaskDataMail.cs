// Stand-in for the platform's Hermes.shared.MaskData, as the e-mail readers (017) call it: a reader's
// password, masked under its login name when saved (the platform's HashAndMaskDataString), unmasked again.
namespace Hermes.shared
{
    public static partial class MaskData
    {
        /// <summary>The data HashAndMaskDataString masked under the same cover key.</summary>
        public static string HashAndUnmaskDataString1(string masked, string coverKey)
        {
            return HashAndUnmaskDataStringForDb(masked, coverKey);
        }
    }
}
