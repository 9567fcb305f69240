/*
 * Reports whether the page URL's scheme is https. An empty URL gives false.
 */
using System;
using UnityEngine;
using Zenject;

namespace Game.Helpers
{
    public static class SslDetector
    {
        public static bool IsSecureConnection()
        {
            return !String.IsNullOrEmpty(Application.absoluteURL) && new Uri(Application.absoluteURL).Scheme == Uri.UriSchemeHttps;
        }
    }
}
