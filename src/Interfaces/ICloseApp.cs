/*
 * The platform's way to close the app.
 */
namespace IXVOFEN.Interfaces
{
    public interface ICloseApp
    {
        void ChiudiApp();
    }
}
