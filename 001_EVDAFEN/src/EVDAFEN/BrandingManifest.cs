/*
 * Lazily loads the BrandingReference asset at Db/Branding from Resources and casts its
 * ActiveManifest to T. The result is null when the asset is missing or the manifest is of another
 * type, and the load is retried on each access while the result is null.
 */
using UnityEngine;


namespace EVDAFEN {
    public class BrandingManifest<T> : ScriptableObject where T : BrandingManifest<T> {

        private static T _instance;

        public static T Instance {
            get {
                if( _instance == null ) {
                    string path = "Db/Branding";
                    BrandingReference reference = Resources.Load(path, typeof(BrandingReference)) as BrandingReference;
                    if( reference == null ) {
                        Debug.LogError("Can't load branding data");
                    }
                    else {
                        _instance = reference.ActiveManifest as T;
                    }
                }

                return _instance;
            }
        }

    }

    public class BrandingReference : ScriptableObject {
        public ScriptableObject ActiveManifest;
    }
}
