/*
 * Fetches the package list for the running platform and then loads its image and models packages
 * one after the other through the client taken from a ServiceProvider. The constructor subscribes
 * to the client's two completion events; BeginInitialize starts the list request, whose handler
 * picks both packages, sets the demo flag and starts the image load. The load handler passes each
 * loaded stream to PackageLoaded subscribers and, while the models bundle is not yet loaded,
 * requests the models package. Connection failures become ConnectionProblem, and Dispose detaches
 * the handlers and drops the client.
 */
using ClientToServer.Contract;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace CutChecker.Core
{
    /// <summary>
    /// Provides methods for requesting packages.
    /// </summary>
    internal class PackageServiceProvider
    {
        #region Fields

        private IClient _client;

        private const string packageExtension = ".pak";

        private const string unexpectedResponseMessage = "{0} method called. Response status is {1}.";
        private const string uninitializedStateMessage = "PackageServiceProvider is not initialized.";

        private const string connectionProblemMessage = "Connection problem occurred. {0} method called.";

        private const string packageRequestedMessage = "Package {0} requested.";
        private const string unavailablePackageMessage = "Could not load unavailable package.";
        #endregion Fields

        /// <summary>
        /// Both are set by the package list handler and read by the load handler; loads are only
        /// started from the list handler, so they are assigned before any load result arrives.
        /// </summary>
        private Package imagePackage;
        private Package modelsPackage;

        #region Constructors

        public PackageServiceProvider(ServiceProvider serviceProvider)
        {
            _client = serviceProvider.Client;
            _client.GetPackagesRequestCompleted += OnGetPackagesRequestCompleted;
            _client.LoadPackageRequestCompleted += OnLoadPackageRequestCompleted;
        }

        #endregion Constructors

        #region Events

        public event Action Initialized;
        public event Action InitializationFailed;
        
        public event Action ConnectionProblem;

        public event Action RequestedPackageNotAvailable;

        public event Action<Stream> PackageLoaded;

        #endregion Events

        #region Methods

        public void BeginInitialize()
        {
            _client.BeginGetPackages();
        }

        /// <summary>
        /// Passes a stream received through PackageLoaded back to the client's ReleaseRequest.
        /// </summary>
        public void ReleaseStream(Stream dataStream)
        {
            _client.ReleaseRequest(dataStream);
        }

        public void Dispose()
        {
            _client.GetPackagesRequestCompleted -= OnGetPackagesRequestCompleted;
            _client.LoadPackageRequestCompleted -= OnLoadPackageRequestCompleted;

            // After Dispose every method that uses _client would dereference null, so the provider
            // must not be reused.
            _client = null;
        }



        #endregion Methods

        #region EventHandlers

        /// <summary>
        /// Runs when the package list arrives. On OK it chooses the image and models packages for
        /// the current platform and starts loading the images. HttpFail and RequestTimeout raise
        /// ConnectionProblem, and any other status throws.
        /// </summary>
        private void OnGetPackagesRequestCompleted(ResponseStatus responseStatus, List<Package> packages)
        {
            switch (responseStatus)
            {
                case ResponseStatus.Success:
                    
                    if (packages != null)
                    {
                        string platformType = GetPlatformName();

                        // Filtering is by substring of the id; when GetPlatformName returns an
                        // empty string, Contains matches every id, so no platform filtering takes
                        // place.
                        var allPackages = packages.Where(pac => pac.id.Contains(platformType)).ToArray();

                        imagePackage = allPackages.FirstOrDefault(x => x.id.Contains("Images"));
                        modelsPackage = allPackages.FirstOrDefault(x => x.id.Contains("Models"));

                        // With no models package nothing further happens and no event is raised;
                        // the same holds when packages is null.
                        if (modelsPackage != null)
                        {
                            // An unavailable models package puts the app in demo mode, and in demo
                            // mode nothing is loaded from this handler.
                            DataManager.IsDemo = !modelsPackage.available;

                            if (!DataManager.IsDemo && imagePackage != null)
                            {
                                LoadBarManager.Instance.LoadingThisPackage("Инициализация");
                                _client.BeginLoadPackage(imagePackage);
                            }
                        }
                    }
                    break;

                case ResponseStatus.HttpFail:
                case ResponseStatus.RequestTimeout:
                    if (ConnectionProblem != null)
                    {
                        ConnectionProblem();
                    }
                    return;

                default:
                    string messageUnexpectedResponse = string.Format(unexpectedResponseMessage, "GetPackages", responseStatus);
                    throw new Exception(messageUnexpectedResponse);
            }
        }

        private void OnLoadPackageRequestCompleted(ResponseStatus responseStatus, Stream packageData)
        {
            switch (responseStatus)
            {
                case ResponseStatus.Success:
                    if (PackageLoaded != null)
                    {
                        PackageLoaded(packageData);
                        // The image load and the models load both complete here. After a stream is
                        // handed on, the models package is requested unless a bundle keyed by the
                        // lower-cased models id is already present, so the chain ends only once
                        // PackageLoaded subscribers have registered that bundle. If PackageLoaded
                        // has no subscribers, the stream is not passed on and the models load is
                        // not started.
                        if (!BunldesManager.Instance.LoadedBundles.ContainsKey(modelsPackage.id.ToLower()))
                        {
                            LoadBarManager.Instance.LoadingThisPackage("Загрузка моделей");
                            _client.BeginLoadPackage(modelsPackage);
                        }
                    }
                    break;

                case ResponseStatus.PackageNotAvailable:

                    // An unavailable package raises both InitializationFailed and
                    // RequestedPackageNotAvailable, in that order.
                    if (InitializationFailed != null)
                    {
                        InitializationFailed();
                    }

                    if (RequestedPackageNotAvailable != null)
                    {
                        RequestedPackageNotAvailable();
                    }
                    return;

                case ResponseStatus.HttpFail:
                case ResponseStatus.RequestTimeout:
                    if (ConnectionProblem != null)
                    {
                        ConnectionProblem();
                    }
                    return;

                default:
                    string messageUnexpectedResponse = string.Format(unexpectedResponseMessage, "LoadPackage", responseStatus);
                    throw new Exception(messageUnexpectedResponse);
            }
        }

        /// <summary>
        /// Maps the runtime platform to the substring expected in package ids; Linux, iPhone, the
        /// macOS editor and any unlisted platform give an empty string.
        /// </summary>
        private string GetPlatformName()
        {
            string platformName = string.Empty;
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    platformName = "android";
                    break;
                case RuntimePlatform.LinuxPlayer:
                    break;
                case RuntimePlatform.IPhonePlayer:
                    break;
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                    platformName = "windows";
                    break;
                case RuntimePlatform.OSXEditor:
                    break;
                case RuntimePlatform.WebGLPlayer:
                    platformName = "webGL";
                    break;
                default:
                    break;
            }

            return platformName;
        }

        #endregion EventHandlers
    }

}
