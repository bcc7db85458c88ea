/*
 * Half a second after Start, loads the scene at build index sceneNormal. The delayed call is made
 * through Invoke using the method's name as a string.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
namespace DORLAVIA
{
    public class ChooseSceneLoad : MonoBehaviour
    {
        public int sceneNormal;
        public int sceneIpad;
        void Start()
        {
            Invoke("LoadGameScene", 0.5f);
        }
        void LoadGameScene()
        {
            SceneManager.LoadScene(sceneNormal);
        }
    }
}
