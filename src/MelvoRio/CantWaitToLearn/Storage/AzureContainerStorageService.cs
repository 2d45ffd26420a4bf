/*
 * Reads and writes JSON objects as blobs in Azure Blob Storage containers over HTTPS. Initialize
 * must be called first to copy the account name and key from the injected settings; the name
 * builds every URL and the key signs uploads. Downloads are GETs without authorization headers
 * that return null on failure. Uploads serialize the object to UTF-8 JSON, add Shared Key
 * authorization headers through SetHeaders and send a PUT. Transport exceptions from an upload are
 * rethrown, while other unsuccessful results are only logged.
 */
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Storage
{
    /// <summary>
    /// Thin simple wrapper around Azure Blob Storage endpoint that provides async interface
    /// to read and write serializable objects from containers.
    /// </summary>
    public class AzureContainerStorageService
    {
        #region Constants
        /// <summary>
        /// These constants are both sent as headers and embedded in the signed string, so the
        /// header values and the signature stay consistent only because both places read them.
        /// </summary>
        protected const string HEADER_X_MS_BLOB_TYPE = "BlockBlob";
        protected const string HEADER_X_MS_VERSION = "2023-01-03";
        protected const string HEADER_CONTENT_TYPE = "application/json";
        #endregion

        #region Properties
        [Inject]
        protected IAzureContainerStorageSettings azureContainerStorageSettings;

        /// <summary>
        /// Empty until Initialize runs, and cleared again by Reset; every URL and signature built
        /// in between uses these values.
        /// </summary>
        protected string azureContainerStorageAccountName;
        protected string azureContainerStorageAccountKey;
        #endregion

        #region Public methods
        public void Initialize()
        {
            azureContainerStorageAccountName = azureContainerStorageSettings.AccountName;
            azureContainerStorageAccountKey = azureContainerStorageSettings.AccountKey;            
        }

        /// <summary>
        /// Helper method to reset the container storage service.
        /// Handle with care. Not thread safe.
        /// </summary>
        public void Reset()
        {
            azureContainerStorageAccountName = null;
            azureContainerStorageAccountKey = null;
        }
        #endregion

        #region Request methods
        protected string GetAzureContainerStorageUrl(string containerName, string fileName)
        {
            string fullAzureUrl = "https://" + azureContainerStorageAccountName + ".blob.core.windows.net/" +
                containerName + "/" + fileName;

            return fullAzureUrl;
        }

        /// <summary>
        /// Generic method that downloads a deserializable object from Azure Blob Storage.
        /// </summary>
        public async UniTask<T> RetrieveObjectFromAzureBlobStorage<T>(string containerName, string fileName) where T : class
        {
            string url = GetAzureContainerStorageUrl(containerName, fileName);

            try
            {
                // No authorization headers are added to this GET, unlike uploads.
                UnityWebRequest request = UnityWebRequest.Get(url);
                await request.SendWebRequest().ToUniTask();

                if (request.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogError("File " + fileName + " download from Azure Blob Storage failed: " + request.error);
                    return null;
                }

                // The raw body is decoded as UTF-8 before deserializing. A JSON error is not
                // caught here and reaches the caller.
                string jsonString = Encoding.UTF8.GetString(request.downloadHandler.data);
                return JsonConvert.DeserializeObject<T>(jsonString);
            }
            catch (UnityWebRequestException e)
            {
                // A missing blob counts as an ordinary absence and returns null without logging.
                // Other request errors are logged and also end in null.
                if (e.ResponseCode == 404)
                {
                    return null;
                }
                
                Debug.LogError(string.Format(
                    "Error when performing the request to download file {0} from Azure Blob Storage. Url: '{1}'. Error message: '{2}'. Response Code: '{3}'. Response Text: '{4}'",
                    fileName,
                    e.UnityWebRequest.url,
                    e.Message,
                    e.ResponseCode,
                    e.Text));
            }

            return null;
        }

        /// <summary>
        /// Generic method that uploads a serializable object to Azure Blob Storage container.
        /// </summary>
        public async UniTask UploadObjectToAzureBlobStorage<T>(T objectToUpload, string containerName, string fileName) where T : class
        {
            string url = GetAzureContainerStorageUrl(containerName, fileName);
            byte[] json = this.SerializeObject(objectToUpload);

            UnityWebRequest request = UnityWebRequest.Put(url, json);
            // The length passed here must equal the bytes actually sent, since it is part of the
            // signed string.
            request = SetHeaders(request, containerName, fileName, json.Length);

            try
            {
                await request.SendWebRequest().ToUniTask();
            }
            catch (UnityWebRequestException e)
            {
                Debug.LogError(string.Format(
                    "Error when performing the request to upload file {0} to Azure Blob Storage. Url: '{1}'. Error message: '{2}'. Response Code: '{3}'. Response Text: '{4}'",
                    fileName,
                    e.UnityWebRequest.url,
                    e.Message,
                    e.ResponseCode,
                    e.Text));
                // Transport errors reach the caller after logging, while an unsuccessful result
                // that did not throw is only logged below.
                throw;
            }

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("File " + fileName + " upload to Azure Blob Storage failed: " + request.error);
            }
        }
        #endregion

        #region Serialization methods
        protected byte[] SerializeObject<T>(T objectToSerialize)
        {
            string json = JsonConvert.SerializeObject(objectToSerialize);
            return Encoding.UTF8.GetBytes(json);
        }
        #endregion

        #region Set headers
        /// <summary>
        /// Builds the Shared Key string to sign in this order: verb, empty Content-Encoding and
        /// Content-Language, body length, empty Content-MD5, content type and six empty conditional
        /// fields. It then adds the x-ms headers in alphabetical order and the resource path. The
        /// headers set below must carry exactly these values, or the service rejects the signature.
        /// </summary>
        protected UnityWebRequest SetHeaders(UnityWebRequest request, string containerName, string fileName,
            int contentLength)
        {
            // When channging any paramaters in the String That Needs to be Signed (denoted by x in place of actual values)
            // All values from StringToSign need to be included in appropriate headers.
            string canonicalizedResource = "/" + azureContainerStorageAccountName + "/" + containerName + "/" + fileName;

            // Uses RFC 1123 format through the "R" specifier and the invariant culture; the same
            // string is both signed and sent as x-ms-date.
            string dateInRfc1123Format = DateTime.UtcNow
                .ToString("R", CultureInfo.InvariantCulture);

            string stringToSign = string.Format("{0}\n\n\n{1}\n\n{2}\n\n\n\n\n\n\nx-ms-blob-type:{3}\nx-ms-date:{4}\nx-ms-version:{5}\n{6}",
                request.method,
                contentLength,
                HEADER_CONTENT_TYPE,
                HEADER_X_MS_BLOB_TYPE,
                dateInRfc1123Format,
                HEADER_X_MS_VERSION,
                canonicalizedResource);

            // The result has the form "SharedKey <account>:<base64 HMAC>".
            string authorization = "SharedKey " + azureContainerStorageAccountName + ":" + GetHashFromString(stringToSign);

            request.SetRequestHeader("x-ms-date", dateInRfc1123Format);
            request.SetRequestHeader("x-ms-version", HEADER_X_MS_VERSION);
            request.SetRequestHeader("Content-Type", HEADER_CONTENT_TYPE);
            request.SetRequestHeader("x-ms-blob-type", HEADER_X_MS_BLOB_TYPE);
            request.SetRequestHeader("Authorization", authorization);

            return request;
        }

        /// <summary>
        /// Method that creates a hash from a given string combined with account key.
        /// </summary>
        public string GetHashFromString(string stringToSign)
        {
            // The account key is held base64-encoded and decoded to raw bytes for use as the HMAC
            // key. A key that is not valid base64 throws FormatException.
            byte[] signatureBytes = Convert.FromBase64String(azureContainerStorageAccountKey);
            byte[] stringToSignBytes = Encoding.UTF8.GetBytes(stringToSign);

            using HMACSHA256 hmacSha256 = new HMACSHA256(signatureBytes);
            // Returns the base64 encoding of the 32-byte HMAC-SHA256 digest of the UTF-8 string.
            return Convert.ToBase64String(hmacSha256.ComputeHash(stringToSignBytes));
        }
        #endregion
    }
}
