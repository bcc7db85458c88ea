/*
 * Caches the main camera and gives its orthographic view size in world units. For example, an
 * orthographic size of 5 gives a height of 10, and an aspect of 0.5625 then gives a width of
 * 5.625. Camera.main is read again whenever the cached camera is null or destroyed.
 */
using UnityEngine;

namespace DORLAVIA
{
    /// <summary>
    /// The main camera and its view size in world units.
    /// </summary>
    public static class CameraHelper
    {
        private static Camera s_MainCam;

        public static Camera MainCam
        {
            get
            {
                if (s_MainCam == null)
                {
                    s_MainCam = Camera.main;
                }
                return s_MainCam;
            }
        }

        public static float MainCamHeight
        {
            get { return MainCam.orthographicSize * 2f; }
        }

        public static float MainCamWidth
        {
            get { return MainCamHeight * MainCam.aspect; }
        }

        public static void SetMainCam(Camera camera)
        {
            s_MainCam = camera;
        }
    }
}
