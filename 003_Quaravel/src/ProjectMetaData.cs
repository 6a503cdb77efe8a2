using Quaravel.JSON;
using UnityEngine;

namespace Quaravel
{
	/// <summary>
	/// Helper class to fetch settings from "/Assets/Resources/SoldeNoSettings.json"
	/// </summary>
	public class ProjectMetaData
	{
		private const string ApplicationConfigurationFilename = "Assets/Resources/SoldeNoSettings.json";

		private string _bundleIdentifier;
		private string _bundleVersion;
		private string _productName;

		public ProjectMetaData()
		{
			Initialize();
		}

		/// <summary>
		/// Bundle Identifier
		/// </summary>
		public string BundleIdentifier
		{
			get
			{
				return _bundleIdentifier;
			}
		}

		/// <summary>
		/// Bundle Version
		/// </summary>
		public string BundleVersion
		{
			get
			{
				return _bundleVersion;
			}
		}

		public string ProductName
		{
			get
			{
				return _productName;
			}
		}

		/// <summary>
		/// Each missing key falls back to a default; the version defaults to "0.1".
		/// </summary>
		private void Initialize()
		{
			JValue config = GetJsonConfig();

			_bundleIdentifier = config["BundleIdentifier"].StringValue ?? string.Empty;
			_bundleVersion = config["BundleVersion"].StringValue ?? "0.1";
			_productName = config["ProductName"].StringValue ?? string.Empty;
		}

		/// <summary>
		/// Returns an empty JValue when the settings asset is missing. When the JSON is invalid it
		/// also returns an empty JValue.
		/// </summary>
		private static JValue GetJsonConfig()
		{
			JValue jsonValue = JValue.CreateObject();

			TextAsset jsonBundle = (TextAsset)Resources.Load("SoldeNoSettings", typeof(TextAsset));
			if (jsonBundle == null)
			{
				Debug.LogWarning("Could not find critical file \"/" + ApplicationConfigurationFilename + "\". " +
				                 "Please update and saveyour settings in \"Menu->Quaravel->Settings...\".");
				return new JValue();
			}

			jsonValue = JValue.Parse(jsonBundle.text);

			if (jsonValue == null)
			{
				Debug.LogError("\"/" + ApplicationConfigurationFilename + "\" is not valid JSON. " +
				               "Please update and saveyour settings in \"Menu->Quaravel->Settings...\".");
				return new JValue();
			}

			return jsonValue;
		}
	}
}
