/*
 * Switches a button between its normal and pressed visuals, keeping exactly one of the two objects
 * active. Init resets it to normal.
 */
using UnityEngine;
namespace DORLAVIA
{
    public class ButtonTut : MonoBehaviour
    {
        [SerializeField] private GameObject m_Normal;
        [SerializeField] private GameObject m_Pressed;
        public void Init()
        {
            SetPressed(false);
        }

        public void SetPressed(bool isPressed)
        {
            m_Normal.SetActive(!isPressed);
            m_Pressed.SetActive(isPressed);
        }
    }
}
