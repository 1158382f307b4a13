/*
 * Keeps a static table of tracker services keyed by short name, each holding an icon resource
 * name, a controller type name, a display name and, for some, the only platform they run on. The
 * static methods read that table to build a controller, list what the current build and platform
 * may offer, and look up icons and display names. Unknown names give null or an empty string
 * rather than an exception.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataControllerRegistry {
	private static readonly Dictionary<string, object> _registry = new Dictionary<string, object> {
		{"TestSteps",
			new Dictionary<string, object>{
				{"icon", "TestIcon"},
				{"type", "TestApiController"},
				{"name", "Test Steps"}
			}
		},
		{"FitBit",
			new Dictionary<string, object> {
				{"icon", "FitBitIcon"},
				{"type", "FitBitApiController"},
				{"name", "FitBit"}
			}
		},
		{"Jawbone",
			new Dictionary<string, object> {
				{"icon", "Jawbone"},
				{"type", "JawboneApiController"},
				{"name", "Jawbone"}
			}
		},
		{"HealthKit",
			new Dictionary<string, object> {
				{"icon", "HealthAppIcon"},
				{"type", "HealthKitApiController"},
				{"name", "Health App"},
				{"platform", RuntimePlatform.IPhonePlayer}
			}
		},
		{"LifeLog",
			new Dictionary<string, object> {
				{"icon", "LifelogIcon"},
				{"type", "LifeLogAPIController"},
				{"name", "LifeLog"},
				{"platform", RuntimePlatform.Android}
			}
		},
		{"GoogleFit",
			new Dictionary<string, object> {
				{"icon", "FitIcon"},
				{"type", "GoogleFitApiController"},
				{"name", "Google Fit"},
				{"platform", RuntimePlatform.Android}
			}
		}
	};

	private static Dictionary<string, int> dp;

	public static BaseDataController InitDataController(string serviceName) {
		BaseDataController controller = null;

		// Registered names with no case below reach default and return null with no log, while
		// unregistered names log an error first.
		if (_registry.ContainsKey (serviceName)) {
			switch(serviceName) {
			case "GoogleFit":
				controller = new GoogleFitApiController();
				break;
			case "FitBit":
				controller = new FitBitApiController();
				break;
			case "Jawbone":
				controller = new JawboneApiController();
				break;
			case "TestSteps":
				controller = new TestApiController();
				break;
			default:
				break;
			}
		}
		else
		{
			Debug.LogError("Tried to initialize invalid data tracking service: " + serviceName);
			return null;
		}

		return controller;
	}

	public static List<string> GetAvailableServices() {
		List<string> ret = new List<string>();

		foreach (KeyValuePair<string, object> kv in _registry) {
			Dictionary<string, object> vals = (Dictionary<string, object>)kv.Value;
			// TestSteps is offered only in debug builds; entries with a platform key appear only
			// when it matches Application.platform, and all others always appear.
			if (kv.Key == "TestSteps" && !Debug.isDebugBuild) {
				continue;
			} 
			else if (vals.ContainsKey("platform")) {
				RuntimePlatform platform = (RuntimePlatform)vals["platform"];
				if (platform == Application.platform) {
					ret.Add(kv.Key);
				}
			} 
			else {
				ret.Add(kv.Key);
			}
		}

		return ret;
	}

	public static Sprite GetIcon(string serviceName) {
		Sprite icon = null;
		
		if (_registry.ContainsKey (serviceName)) {
			Dictionary<string, object> vals = (Dictionary<string, object>)_registry[serviceName];
			
			// Resources.Load returns null when no sprite exists at that resource path.
			icon = Resources.Load<Sprite>((string)vals["icon"]);
		}
		
		return icon;
	}

	public static string GetName(string serviceName) {
		string name = "";

		if (_registry.ContainsKey(serviceName)) {
			Dictionary<string, object> vals = (Dictionary<string, object>)_registry[serviceName];

			name = (string)vals["name"];
		}

		return name;
	}
}
