namespace EVDAFEN
{
    using System.Collections;
    using UnityEngine;

    public static class WWWUtility
    {
        public delegate void URLHandler( bool pSuccess, WWW pWWW );

        ////////////////////////////////////////////////////////
        // Open URL
        public static void OpenURL( string pURL, URLHandler pCallback )
        {
            OpenURL( new WWW( pURL ), pCallback );
        }
        public static void OpenURL( string pURL, WWWForm pForm, URLHandler pCallback )
        {
            OpenURL( new WWW( pURL, pForm ), pCallback );
        }
        /// <summary>
        /// The coroutine runs on qualeVex.Instance, so that object must exist and stay active until
        /// the request finishes.
        /// </summary>
        private static void OpenURL( WWW pWWW, URLHandler pCallback )
        {
            qualeVex.Instance.StartCoroutine( OpenURLCoroutine( pWWW, pCallback ));
        }
        /// <summary>
        /// Errors are logged only when a callback is given. With a null callback the request still
        /// runs, but a failure goes unreported.
        /// </summary>
        private static IEnumerator OpenURLCoroutine( WWW pWWW, URLHandler pCallback )
        {
            // Wait until we're done
            yield return pWWW;

            // Call back to owner
            if( pCallback != null )
            {
                // Error
                if( !string.IsNullOrEmpty( pWWW.error ))
                {
                    Debug.LogError( string.Format( "Error opening URL ({0}): {1}", pWWW.url, pWWW.error ));
                    pCallback( false, pWWW );
                }
                // OK
                else
                {
                    pCallback( true, pWWW );
                }
            }
        }
    }
}
