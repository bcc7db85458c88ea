/*
 * Loads a Texture2D by path.
 */
using UnityEngine;

namespace Root
{
    public interface ILoadResourceService
    {
        Texture2D LoadTexture2D(string path);
    }
}
