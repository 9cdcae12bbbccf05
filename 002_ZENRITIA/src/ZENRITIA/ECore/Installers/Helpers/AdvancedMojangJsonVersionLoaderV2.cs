/*
 * Builds the launcher's list of Minecraft versions by merging local version folders with a
 * manifest deserialized from a JSON file in the versions directory. A manifest entry uses its
 * local copy when a same-named local file matches the entry's SHA1, and otherwise uses remote
 * metadata over the shared HttpClient. Local folders absent from the manifest are added with type
 * "local".
 */
using CmlLib.Core;
using CmlLib.Core.VersionLoader;
using CmlLib.Core.VersionMetadata;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ZENRITIA.ECore.Entities;

namespace ZENRITIA.ECore.Installers.Helpers;

	internal class AdvancedMojangJsonVersionLoaderV2 : IVersionLoader {
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		private readonly HttpClient _httpClient;
		private readonly string _versionMetaUrl;
		private readonly LocalJsonVersionLoader _localVersionLoader;
		private readonly string _localJsonPath;

		public AdvancedMojangJsonVersionLoaderV2(MinecraftPath path, HttpClient httpClient)
			: this(path, httpClient, MojangServer.VersionV2) {
		}

		public AdvancedMojangJsonVersionLoaderV2(MinecraftPath path, HttpClient httpClient, string versionUrl) {
			_httpClient = httpClient;
			_versionMetaUrl = versionUrl;

			_localVersionLoader = new LocalJsonVersionLoader(path);
			// The path is the versions directory plus the model's type name, so
			// LoadVersionManifestAsync always opens JsonVersionManifestModel.json there.
			_localJsonPath = Path.Combine(path.Versions, $"{nameof(CmlLib.Core.VersionMetadata.JsonVersionManifestModel)}.json");
		}

		private bool localVersionFirst;

		public bool IsActive { set => localVersionFirst = value; get => localVersionFirst; }

		/// <summary>
		/// ToDictionary throws if two local versions share a name. Matched names are removed in the
		/// loop, so only local-only versions remain afterwards. Those come first in the result,
		/// followed by manifest versions in manifest order; the latest ids are null when the
		/// manifest is null.
		/// </summary>
		public async ValueTask<VersionMetadataCollection> GetVersionMetadatasAsync(CancellationToken cancellationToken = default) {
			// 加载本地版本数据
			var localVersions = _localVersionLoader.GetVersionNameAndPaths().ToDictionary(i => i.Name, i => i.Path);

			// 加载 Mojang JSON 版本清单
			var jsonManifest = await LoadVersionManifestAsync();

			logger.Info($"开始循环 {_versionMetaUrl} 的 Versions 子节点");

			var versions = new List<CmlLib.Core.VersionMetadata.IVersionMetadata>();

			// 遍历远端版本数据
			foreach (var metadata in jsonManifest?.Versions ?? Array.Empty<JsonVersionMetadataModel>()) {
				string? metadataName;

				// Id wins over Name; an entry with both empty is skipped and leaves any local
				// version in place.
				if (!string.IsNullOrEmpty(metadata.Id)) metadataName = metadata.Id;
				else if (!string.IsNullOrEmpty(metadata.Name)) metadataName = metadata.Name;
				else continue;

				// On a SHA1 mismatch the remote metadata is used, but the local name is still
				// removed so it is not listed twice.
				if (localVersions.TryGetValue(metadataName, out var localPath)) {
					// 本地存在相同版本

					// 移除同名本地版本
					localVersions.Remove(metadataName);

					//比较本地和远端版本的 SHA1
					if (localPath.IOCompareSHA1(metadata.Sha1)) {
						// 使用本地版本
						versions.Add(new LocalVersionMetadata(metadata, localPath));
					} else {
						// 使用远端版本
						versions.Add(new MojangVersionMetadata(metadata, _httpClient));
					}
				} else {
					// 无本地版本
					versions.Add(new MojangVersionMetadata(metadata, _httpClient));
				}
			}

			// 附加仅本地存在的版本
			var otherVersions = localVersions
				.Where(i => !string.IsNullOrEmpty(i.Key))
				.Select(i => new LocalVersionMetadata(new JsonVersionMetadataModel { Id = i.Key, Type = "local" }, i.Value));


			logger.Info($"结束循环 {_versionMetaUrl} 的 Versions 子节点");

			return new VersionMetadataCollection(otherVersions.Concat<CmlLib.Core.VersionMetadata.IVersionMetadata>(versions), jsonManifest?.Latest?.Release, jsonManifest?.Latest?.Snapshot);
		}

		private string? Replace(string url) {
			if (url == null) return null;

			var uri = new Uri(url);
			var appendHost = uri.Host.Replace("meta", "bmclapi2");

			return url
				.Replace(uri.Scheme + "://", string.Empty)
				.Replace(uri.Host, Core.ReserveProxyDomains.FirstOrDefault()?.Domain + appendHost + uri.PathAndQuery);
		}

		/// <summary>
		/// File.OpenRead throws when the file is missing, and that exception escapes
		/// GetVersionMetadatasAsync.
		/// </summary>
		private async Task<JsonVersionManifestModel?> LoadVersionManifestAsync() {
			await using var fs = File.OpenRead(_localJsonPath);

			logger.Info($"{_localJsonPath} 读写开始");

			var jsonManifest = await JsonSerializer.DeserializeAsync<JsonVersionManifestModel>(fs);

			return jsonManifest;
		}
	}
