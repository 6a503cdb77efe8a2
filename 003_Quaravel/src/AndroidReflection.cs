/*
 * Gives reflective access to Unity's Android Java bridge types, so nothing has to reference them
 * directly at compile time. A static constructor locates the AndroidJavaClass and
 * AndroidJavaObject types and their CallStatic and GetStatic methods once. The public helpers then
 * invoke those cached MethodInfo objects, closing the generic ones over a type first. On other
 * platforms setup returns early and every cached member stays null, so only GetUnityPlayer is
 * usable there, and it returns null.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Quaravel
{
    internal class AndroidReflection
    {
        private static Type _androidJavaClassType=null;
        private static Type _androidJavaObjectType = null;
        private static MethodInfo _androidJavaClassGetStaticMethodGeneric = null;
        private static MethodInfo _androidJavaClassCallStaticMethodGeneric = null;
        private static MethodInfo _androidJavaClassCallStaticMethod = null;
        private static object _unityPlayer = null;

        /// <summary>
        /// Runs once, before any static member is first used, so the cached reflection data is
        /// ready before any helper reads it.
        /// </summary>
        static AndroidReflection()
        {
            SetupReflection();
        }

        private static void SetupReflection()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (_androidJavaClassType != null)
            {
                return;
            }

            // Walks every type in every loaded assembly; only the two early returns below cut this
            // full scan short.
            var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in allAssemblies)
            {
                var assemblyTypes = assembly.GetTypes();
                foreach (var availabletype in assemblyTypes)
                {
                    if (availabletype.Namespace == "UnityEngine" && availabletype.Name == "AndroidJavaClass")
                    {
                        _androidJavaClassType = availabletype;
                        var availableMethods = availabletype.GetMethods();
                        foreach (var availableMethod in availableMethods)
                        {
                            // When several overloads share a name and genericity, the last one
                            // enumerated is the one kept; the same holds for GetStatic.
                            if (availableMethod.Name == "CallStatic")
                            {
                                // The generic overload returns a value and is later closed over a
                                // return type; the non-generic one is the void call.
                                if (availableMethod.IsGenericMethod)
                                {
                                    _androidJavaClassCallStaticMethodGeneric = availableMethod;
                                }
                                else
                                {
                                    _androidJavaClassCallStaticMethod = availableMethod;
                                }
                            }
                            else if (availableMethod.Name == "GetStatic")
                            {
                                _androidJavaClassGetStaticMethodGeneric = availableMethod;
                            }

                        }
                        // Stops scanning once both AndroidJavaClass and AndroidJavaObject are found.
                        if (_androidJavaObjectType != null)
                        {
                            return;
                        }
                    }
                    else if (availabletype.Namespace == "UnityEngine" && availabletype.Name == "AndroidJavaObject")
                    {
                        _androidJavaObjectType = availabletype;
                        if (_androidJavaClassType != null)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the Java class com.unity3d.player.UnityPlayer in an AndroidJavaClass on first call
        /// and reuses it afterwards; off Android nothing is created and null comes back.
        /// </summary>
        public static object GetUnityPlayer()
        {
            if (_unityPlayer == null)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    _unityPlayer = Activator.CreateInstance(_androidJavaClassType, "com.unity3d.player.UnityPlayer");
                }
            }
            return _unityPlayer;
        }

        /// <summary>
        /// The method name and the argument array become the two parameters of the reflected
        /// CallStatic(string, params object[]), so args arrives as one array rather than being
        /// spread again.
        /// </summary>
        public static void CallStatic(object pJavaClassObject, string method, params System.Object[] args)
        {
            _androidJavaClassCallStaticMethod.Invoke(pJavaClassObject, new object[] { method, args });
        }

        // Executes 'javaClassObject.GetStatic'
        public static TRetVal GetStatic<TRetVal>(object pJavaClassObject, string method)
        {
            // The generic method is closed over AndroidJavaObject whatever TRetVal is, so TRetVal
            // must be a type that result can be cast to.
            MethodInfo generMethodInfo = _androidJavaClassGetStaticMethodGeneric.MakeGenericMethod(_androidJavaObjectType);
            TRetVal result = (TRetVal)generMethodInfo.Invoke(pJavaClassObject, new object[] { method });
            return result;
        }

        // Executes 'UnityPlayer.GetStatic'
        public static TRetVal GetStaticFromUnityPlayer<TRetVal>(string method)
        {
            MethodInfo generMethodInfo = _androidJavaClassGetStaticMethodGeneric.MakeGenericMethod(_androidJavaObjectType);
            // Works the same as GetStatic, but the target is the cached UnityPlayer class, which
            // GetUnityPlayer creates on first use.
            TRetVal result = (TRetVal)generMethodInfo.Invoke(GetUnityPlayer(), new object[] { method });
            return result;
        }

        public static object GetAndroidInstance(string pIdentifier)
        {
            // Builds a new AndroidJavaClass for the given Java class name on every call; unlike
            // GetUnityPlayer, nothing is cached.
            return Activator.CreateInstance(_androidJavaClassType, pIdentifier);
        }

        public static TRetVal CallStatic<TRetVal>(object pJavaObject, string method, params System.Object[] args)
        {
            // Here the method is closed over TRetVal itself, e.g. CallStatic<int>(cls, "m")
            // invokes CallStatic<int>("m", new object[0]) on cls.
            MethodInfo generMethodInfo = _androidJavaClassCallStaticMethodGeneric.MakeGenericMethod(typeof(TRetVal));
            TRetVal result = (TRetVal)generMethodInfo.Invoke(pJavaObject, new object[] { method, args });
            return result;
        }

    }
}
