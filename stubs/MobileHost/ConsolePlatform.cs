// Stand-in for the device (010 DroidPlatform): culture from the process, a device id and the secure
// store kept in files under the user's folder, portrait orientation, no padding.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using CyroTix.Mobile.Interface.Platform;
using CyroTix.MultiLang;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CyroTix.MobileHost
{
	internal class ConsolePlatform : IPlatform
	{
		private readonly string _folder;

		public ConsolePlatform(string folder)
		{
			_folder = folder;
			Directory.CreateDirectory(_folder);
		}

		/// <summary>The device's folder.</summary>
		public string Folder => _folder;

		public string PlatformName => "Droid";

		public Stream Connect(string server, int port) => new TcpClient(server, port).GetStream();

		public Stream CreateBufferedStream(Stream innerStream, int bufferSize) => new BufferedStream(innerStream, bufferSize);

		public DeviceOrientations GetOrientation() => DeviceOrientations.Portrait;

		/// <summary>Made once per user folder and kept, as a device keeps its id.</summary>
		public string DeviceId
		{
			get
			{
				var file = Path.Combine(_folder, "device.id");
				if (!File.Exists(file))
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(file);
			}
		}

		public Thickness GetDevicePadding() => new Thickness(0);

		public CultureInfo GetCurrentCultureInfo() => CultureInfo.CurrentCulture;

		public string[] ReadLangCache(LHLangs lang)
		{
			var file = Path.Combine(AppContext.BaseDirectory, string.Format("cyrotix.lang.{0}.txt", LangHelper.ToString(lang)));
			return File.Exists(file) ? FileLangCacheFactory.ParseLang(File.ReadAllText(file)) : new string[] { };
		}

		private string SecureFile(string name) => Path.Combine(_folder, "secure_" + name + ".json");

		public void RemoveSecureInformation(string name) => File.Delete(SecureFile(name));

		public void StoreSecureInformation(string name, Dictionary<string, string> values)
			=> File.WriteAllText(SecureFile(name), JsonConvert.SerializeObject(values));

		public Dictionary<string, string> RetrieveSecureInformation(string name)
		{
			var file = SecureFile(name);
			return File.Exists(file)
				? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file))
				: new Dictionary<string, string>();
		}
	}
}
