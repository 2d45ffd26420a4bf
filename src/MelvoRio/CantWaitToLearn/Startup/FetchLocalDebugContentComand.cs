using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Content;
using Zenject;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;
using MelvoRio.CantWaitToLearn.Localization;
using MelvoRio.CantWaitToLearn.Utils;
using MelvoRio.CantWaitToLearn.RemoteConfiguration.Model;

namespace MelvoRio.CantWaitToLearn.Startup
{
    /// <summary>
    /// Fetches the content from the local data folder instead of the server, in the Editor.
    /// It uses the same flow as if the content was fetched from the server,
    /// but circumvents the downloading part and the decompression part of Fetch Remote Content command.
    /// </summary>
    public class FetchLocalDebugContentComand
    {
        public class Factory : PlaceholderFactory<FetchLocalDebugContentComand>
        {
            public bool IsLocalDebugContentActive()
            {
                // Local debug content is chosen by a saved player preference that defaults to off.
                return PlayerPrefsUtils.GetBool(PlayerPrefBools.IsDebugLocalContentActivated, false);
            }
        }

        /// <summary>
        /// Resolved relative to the Assets folder, so this path exists only in the Editor.
        /// </summary>
        public static string EditorLocalContentPath => Path.Combine(Application.dataPath, "../AlverixData/LocalDebugContent");

        public static string TargetPlatformLocalContentZipPath => Path.Combine(Application.streamingAssetsPath, 
            "AlverixData/LocalDebugContent.zip");

        [Inject]
        readonly PersistentContentService persistentContentService;

        [Inject]
        readonly RemoteConfigurationProvider remoteConfigurationProvider;

        [Inject]
        readonly RemoteConfigurationProvider remoteConfigProvider;

        [Inject]
        readonly LocalizationProvider localizationProvider;

        [Inject]
        readonly IRemoteConfigKeys remoteConfigKeys;

        /// <summary>
        /// Reads app-config.json synchronously and returns a completed task to match the remote
        /// command's async shape.
        /// </summary>
        public UniTask ExecuteRemoteConfig()
        {
            // Read the app-config json from the editor folder
            // The json property decryption key is needed to decrypt the encrypted jsons.
            ALVERIXRemoteConfig remoteConfig = JsonConvert.DeserializeObject<ALVERIXRemoteConfig>(File.ReadAllText(Path.Combine(EditorLocalContentPath, "app-config.json")), 
                new EncryptedPropertyJsonConverter(remoteConfigKeys.PrivateKey));

            // Set remote config
            remoteConfigurationProvider.SetRemoteConfig(remoteConfig);

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Fetches the content from the editor "./AlverixData/LocalDebugContent" folder.
        /// The downloaded content files are placed in the local "PersistentContentService" directory, to mimic the behaviour
        /// of a fresh download from remote host.
        /// </summary>
        /// <param name="onProgress">Optional progress callback</param>
        public UniTask ExecuteRemoteContent(Action<float> onProgress, string programmeDirectoryName)
        {
            // Add each folder under the content that is simulating a "Lesson" folder. The name of the folder will be used as libraryName inside the content service.
            // Note: for targets other than the editor this path could be obtained by unzipping the content at "Application.streamingAssetsPath/AlverixData/LocalDebugContent.zip"
            foreach (string directoryPath in Directory.GetDirectories(Path.Combine(EditorLocalContentPath, programmeDirectoryName)))
            {
                var libraryName = Path.GetFileName(directoryPath);
                persistentContentService.SetContentLibraryPath(libraryName, directoryPath);
            }

            // No download happens, so progress jumps straight to complete.
            onProgress?.Invoke(1);
            return UniTask.CompletedTask;
        }

        public UniTask ExecuteAppLocalization()
        {
            string contentFolderPath = EditorLocalContentPath;
            ALVERIXRemoteConfig remoteConfig = remoteConfigProvider.GetRemoteConfig();
            // Needs the remote config set by ExecuteRemoteConfig first, since the localization
            // file address comes from it.
            string localizationContent = File.ReadAllText(Path.Combine(contentFolderPath, remoteConfig.LocalizationFileAddress));
            localizationProvider.LoadLocalization(localizationContent);

            return UniTask.CompletedTask;
        }

        public UniTask ExecuteProgrammeLocalization(string programmeDirectoryName)
        {
            string localPath = Path.Combine(Path.Combine(EditorLocalContentPath, programmeDirectoryName), 
                "localization");
            // The folder is registered as the "localization" library before its files are loaded.
            persistentContentService.SetContentLibraryPath("localization", localPath);

            string[] files = Directory.GetFiles(localPath);
            // Every file in the folder is loaded as localization content; no extension filter is
            // applied.
            foreach (string file in files)
            {
                string localizationContent = File.ReadAllText(file);
                localizationProvider.LoadLocalization(localizationContent);
            }

            return UniTask.CompletedTask;
        }
    }
}
