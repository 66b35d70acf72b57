/*
 * Serves encrypted packages through a local file cache in front of the base client's HTTP
 * download. BeginLoadPackage validates the request and maps the package id to a file under the
 * cache folder. It then compares that file's MD5 with the package hash: a match is decrypted
 * straight from disk, otherwise the stale file is deleted and the base class fetches encryptUrl.
 * OnResponseReseived routes the LoadPackage reply to EndLoadPackage, which saves the bytes to the
 * cache file and decrypts from there. Each decrypted stream handed out is paired with its file
 * stream so ReleaseRequest can close both.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ClientToServer.Contract;

namespace ClientToServer
{
    public sealed class SecuredClientWithCache:
        SecuredClient
    {
        /// <summary>
        /// Root folder for cached encrypted files; IsInsideCacheFolder treats an empty string as
        /// the current directory.
        /// </summary>
        private readonly string _cacheFolderName;

        /// <summary>
        /// Raised with Success and a decrypted stream, or with PackageNotAvailable or HttpFail and
        /// null; a Success stream should be passed back to ReleaseRequest.
        /// </summary>
        public override event DownloadHandler LoadPackageRequestCompleted;

        public SecuredClientWithCache(ConnectionSettings settings, IHttpWebRequestProxy webRequestProxy,
            string cacheFolderName)
            : base(settings, webRequestProxy)
        {
            if (cacheFolderName == null)
            {
                throw new ArgumentNullException("cacheFolderName");
            }
            _cacheFolderName = cacheFolderName;
        }

        public override void BeginLoadPackage(Package package)
        {
            if (package == null)
            {
                throw new ArgumentNullException("package");
            }
            if (package.key == null)
            {
                throw new ArgumentException("Package Key cannot be null.", "package");
            }
            if (string.IsNullOrEmpty(package.id))
            {
                throw new ArgumentException("Package Id is wrong.", "package");
            }
            // A non-null _packageKey marks a load in progress. It is cleared when the completion
            // event is raised or the load is refused, so a second call before then is rejected.
            if (_packageKey != null)
            {
                throw new InvalidOperationException("Не возможно произвести еще один запрос, пока не выполнен текущий.");
            }
            // An unavailable package is reported at once, before any key is stored, so no load
            // counts as started.
            if (!package.available)
            {
                LoadPackageRequestCompleted(ResponseStatus.PackageNotAvailable, null);
                return;
            }

            var packageId = package.id;
            var encryptFilePath = Path.Combine(_cacheFolderName, packageId);
            // Path.Combine returns the id itself when it is rooted, and ".." segments can climb
            // out of the folder, so any id whose full path lands outside the cache folder is
            // rejected.
            if (!IsInsideCacheFolder(encryptFilePath))
            {
                throw new ArgumentException("Package Id is wrong.", "package");
            }
            // The key and path live in fields because, after a download, decryption happens later
            // in EndLoadPackage, outside this call.
            _packageKey = package.key;

            _encryptFilePath = encryptFilePath;

            bool doDownload;
            if (File.Exists(_encryptFilePath))
            {
                var md5 = ComputeMd5Checksum(_encryptFilePath);
                // ComputeMd5Checksum yields uppercase hex, so the expected hash is upper-cased
                // before the ordinal Equals.
                if (md5.Equals(package.hash.ToUpper()))
                {
                    doDownload = false;
                }
                else
                {
                    // The mismatched file is deleted because File.OpenWrite in EndLoadPackage does
                    // not truncate, and leftover bytes from a longer old file would remain.
                    File.Delete(_encryptFilePath);
                    doDownload = true;
                }
            }
            else
            {
                doDownload = true;
            }

            if (doDownload)
            {
                if (_haveRequestInProgress)
                {
                    // The key is cleared before throwing so the refused call does not leave this
                    // object looking busy.
                    _packageKey = null;
                    throw new InvalidOperationException("Не возможно произвести еще один запрос, пока не выполнен текущий.");
                }
                _packageKey = package.key;
                base.BeginLoadPackage(package.encryptUrl);
            }
            else
            {
                ReturnDecryptedPackageFromCache(_encryptFilePath);
            }
        }

        /// <summary>
        /// A stream not recorded by this class is only closed itself; a recorded one also closes
        /// the file stream it reads from.
        /// </summary>
        public override void ReleaseRequest(Stream packageStream)
        {
            Stream seizedStream;
            if (_seizedStreams.TryGetValue(packageStream, out seizedStream))
            {
                _seizedStreams.Remove(packageStream);
            }
            packageStream.Close();
            if (seizedStream != null)
            {
                seizedStream.Close();
            }
        }

        protected override void OnResponseReseived(RequestHandler requestHandler, ResponseStatusCode responseStatusCode,
            Stream responseStream)
        {
            if (!_haveRequestInProgress)
            {
                throw new Exception("!!!!!");
            }
            // Only LoadPackage responses are finished here. Other methods fall back to the base class.
            switch (_currentMethod)
            {
                case Method.LoadPackage:
                    // The flag is cleared before EndLoadPackage so a handler of the completion
                    // event can start another load.
                    _haveRequestInProgress = false;
                    EndLoadPackage(responseStatusCode, responseStream);
                    break;

                default:
                    base.OnResponseReseived(requestHandler, responseStatusCode, responseStream);
                    break;
            }
        }

        protected override void EndLoadPackage(ResponseStatusCode responseStatusCode, Stream packageData)
        {
            if (responseStatusCode == ResponseStatusCode.Ok && packageData != null)
            {
                // The response is saved first and then decrypted from the cache file, so a later
                // load with the same hash skips the download.
                var folderName = Path.GetDirectoryName(_encryptFilePath);
                if (!Directory.Exists(folderName))
                {
                    Directory.CreateDirectory(folderName);
                }
                using (Stream sw = File.OpenWrite(_encryptFilePath))
                {
                    CopyFromStreamToStream(packageData, sw);
                }
                _webRequestProxy.ReleaseResponse(packageData);

                ReturnDecryptedPackageFromCache(_encryptFilePath);
            }
            else
            {
                // Any non-Ok status or missing body ends as HttpFail, and the key is cleared so a
                // new load can begin.
                _packageKey = null;
                LoadPackageRequestCompleted(ResponseStatus.HttpFail, null);
            }
        }

        private void ReturnDecryptedPackageFromCache(string filePath)
        {
            // The file stream stays open because the decrypted stream reads from it;
            // ReleaseRequest closes it later.
            var fileStream =new FileStream(filePath, FileMode.Open);
            var decryptStream = Decrypt(fileStream, _packageKey);
            _seizedStreams.Add(decryptStream, fileStream);
            // The key is cleared before the event so a handler may begin another load.
            _packageKey = null;
            LoadPackageRequestCompleted(ResponseStatus.Success, decryptStream);
        }

        private bool IsInsideCacheFolder(string filePath)
        {
            var baseFolder = Path.GetFullPath(_cacheFolderName.Length == 0 ? "." : _cacheFolderName);
            // Example: folder "cache" under "C:\app" gives prefix "C:\app\cache\"; the trailing
            // separator keeps "C:\app\cache2\x" from matching.
            var basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseFolder
                : baseFolder + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase);
        }

        private static string ComputeMd5Checksum(string filePath)
        {
            using (FileStream fileStream = File.OpenRead(filePath))
            {
                var md5 = new MD5CryptoServiceProvider();
                var hash = md5.ComputeHash(fileStream);
                // MD5 gives 16 bytes, so the result is 32 uppercase hex characters once the dashes
                // are removed.
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        private static void CopyFromStreamToStream(Stream readStream, Stream writeStream)
        {
            const int bufferSize = 65535;
            var buffer = new byte[bufferSize];
            int bytesRead;
            do
            {
                // The loop ends after a Read returns 0; the last Write of zero bytes has no
                // effect.
                bytesRead = readStream.Read(buffer, 0, bufferSize);
                writeStream.Write(buffer, 0, bytesRead);
            } while (bytesRead > 0);
        }

        /// <summary>
        /// Maps each decrypted stream handed out to the file stream beneath it.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Stream, Stream> _seizedStreams = new System.Collections.Generic.Dictionary<Stream, Stream>();
        private string _encryptFilePath;
        private string _packageKey;
    }
}
