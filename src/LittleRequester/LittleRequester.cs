/*
 * Declares LittleRequester's reply callback and its two request kinds.
 */
namespace LittleRequester
{
    public interface ILittleReceiver
    {
        void OnMessageReceived(LittleResponse response);
    }

    public enum LittleRequestType
    {
        HttpRequest,
        SpriteDownloadRequest
    }
}
