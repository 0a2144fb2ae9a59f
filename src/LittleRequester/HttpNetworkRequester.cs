/*
 * Provides a singleton component, found or created on first access, that runs network requests as
 * coroutines and reports their results to an ILittleReceiver. SendRequest posts the request's data
 * as a JSON body and returns the response text; DownloadSprite fetches an image and wraps it in a
 * Sprite. Both build a LittleResponse carrying the address, a success flag and the payload, then
 * pass it to the request's sender, if there is one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Text;
using System;

namespace LittleRequester
{
    public class LittleResponse
    {
        /// <summary>
        /// Receivers use this to match a reply to its request. For HTTP requests it is the web
        /// request's URL; for sprites it is the original request address.
        /// </summary>
        public string address;
        public string data;
        public Sprite sprite;
        /// <summary>
        /// False on a network or HTTP error, or when no texture was downloaded; the payload fields
        /// stay null in that case.
        /// </summary>
        public bool result;
        public LittleRequestType requestType;
    }

    public class LittleRequest
    {
        public string address;
        public string data;
        public ILittleReceiver sender;
    }

    public class LittleHttpNetworkRequester : MonoBehaviour
    {
        private static LittleHttpNetworkRequester _instance;

        public static LittleHttpNetworkRequester instance { get { return GetInstance(); } private set { _instance = value; } }

        /// <summary>
        /// The first access searches the loaded scenes for an existing requester and otherwise
        /// creates one on a new GameObject. Later accesses return the cached one; once it is
        /// destroyed, Unity's null comparison is true again and a new lookup runs.
        /// </summary>
        private static LittleHttpNetworkRequester GetInstance()
        {
            if (_instance == null)
            {
                FindOrCreateNewInstance();
            }

            return _instance;
        }

        private static void FindOrCreateNewInstance()
        {
            var found = FindObjectOfType<LittleHttpNetworkRequester>();

            if (found != null)
            {
                instance = found;
            }
            else
            {
                CreateNewLittleHttpRequester();
            }
        }

        private static void CreateNewLittleHttpRequester()
        {
            var requesterGameObject = new GameObject("HttpLittleRequester");
            var newInstance = requesterGameObject.AddComponent<LittleHttpNetworkRequester>();
            instance = newInstance;
        }

        public void SendRequest(LittleRequest request)
        {
            StartCoroutine(SendRequestEnumerator(request));
        }

        private IEnumerator SendRequestEnumerator(LittleRequest request)
        {
            UnityWebRequest webRequest = CreateWebRequest(request.address, request.data);
            // Yields until the request completes or its timeout expires; a response is built in
            // either case.
            yield return webRequest.SendWebRequest();
            LittleResponse response = CreateResponseFromWebRequest(webRequest);
            SendReceivedMessage(request.sender, response);
        }

        protected LittleResponse CreateResponseFromWebRequest(UnityWebRequest webRequest)
        {
            var response = new LittleResponse();

            response.address = webRequest.url;
            response.requestType = LittleRequestType.HttpRequest;

            // Either error flag marks failure and leaves data null, so receivers must check result
            // first.
            if (webRequest.isHttpError || webRequest.isNetworkError)
            {
                response.result = false;
            }
            else
            {
                response.result = true;
                response.data = webRequest.downloadHandler.text;
            }

            return response;
        }

        /// <summary>
        /// A request without a sender still runs, but its response is dropped.
        /// </summary>
        protected void SendReceivedMessage(ILittleReceiver receiver, LittleResponse response)
        {
            if (receiver != null)
            {
                receiver.OnMessageReceived(response);
            }
        }

        private UnityWebRequest CreateWebRequest(string url, string data = "")
        {
            UnityWebRequest unityWebRequest = null;

            // Every request is a POST with a raw JSON body and a buffered download, whatever the
            // data is.
            unityWebRequest = new UnityWebRequest(url, "POST");
            unityWebRequest.uploadHandler = new UploadHandlerRaw(CreateBodyData(data));
            unityWebRequest.downloadHandler = new DownloadHandlerBuffer();
            unityWebRequest.SetRequestHeader("Content-Type", "application/json");
            // The timeout is in seconds, and a timed-out request reports as a network error.
            unityWebRequest.timeout = 5;

            return unityWebRequest;
        }

        private byte[] CreateBodyData(string data)
        {
            byte[] byteData = null;
            
            // Null or empty data yields a single zero byte as the body; any other text is UTF-8
            // encoded.
            if (data == null || data.Length == 0)
            {
                byteData = new byte[1];
            } 
            else
            {
                byteData = Encoding.UTF8.GetBytes(data);
            }

            return byteData;
        }

        public void DownloadSprite(LittleRequest request)
        {
            StartCoroutine(DownloadSpriteEnumerator(request));
        }

        protected IEnumerator DownloadSpriteEnumerator(LittleRequest request)
        {
            Texture2D resultTexture = null;

            // The WWW object is disposed when the block ends, after the texture reference has been
            // read from it.
            using (var www = new WWW(request.address))
            {
                yield return www;

                // Any error text leaves the texture null, which becomes a failed response.
                if (string.IsNullOrEmpty(www.error))
                {
                    resultTexture = www.texture;
                }
            }

            LittleResponse response = CreateSpriteDownloadResponse(request, resultTexture);
            SendReceivedMessage(request.sender, response);
        }

        protected LittleResponse CreateSpriteDownloadResponse(LittleRequest request, Texture2D resultTexture)
        {
            var response = new LittleResponse();

            response.address = request.address;
            response.requestType = LittleRequestType.SpriteDownloadRequest;

            if (resultTexture != null)
            {
                response.result = true;
                // The sprite covers the whole texture with its pivot at the center; for example, a
                // 512x256 texture gives a rect from (0,0) of size 512x256.
                response.sprite = Sprite.Create(resultTexture, new Rect(0.0f, 0.0f, resultTexture.width, resultTexture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                response.result = false;
            }

            return response;
        }
    }
}
