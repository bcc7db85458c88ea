/*
 * Loads textures from Resources folders, returning null for an empty path or a missing asset.
 */
using UnityEngine;

namespace Root
{
    public class UnityLoadResource : ILoadResourceService
    {
        public Texture2D LoadTexture2D(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            return Resources.Load<Texture2D>(path);
        }
    }
}
