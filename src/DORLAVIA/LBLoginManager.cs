/*
 * Finds two login buttons and a name-entry panel by child position, and lets a caller lock or
 * unlock the buttons, show or hide the panel, refocus its input field and read the typed name.
 * Init must run before the other methods and leaves the name panel hidden. Closing the name panel
 * also re-enables both login buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    public class LBLoginManager : MonoBehaviour
    {
        private GameObject m_EnterName;
        private InputField m_NameInput;
        private Button m_LoginFB;
        private Button m_LoginGuest;

        public void Init()
        {
            m_EnterName = transform.GetChild(4).gameObject;
            // The input field is child 2 of the name panel, which is child 4; the buttons are
            // children 2 and 3.
            m_NameInput = m_EnterName.transform.GetChild(2).GetComponent<InputField>();
            m_LoginFB = transform.GetChild(2).gameObject.GetComponent<Button>();
            m_LoginGuest = transform.GetChild(3).gameObject.GetComponent<Button>();
            m_NameInput.onEndEdit.AddListener(OnEndEdit);
            m_EnterName.SetActive(false);
        }

        public void LockLogin()
        {
            m_LoginFB.interactable = false;
            m_LoginGuest.interactable = false;
        }

        public void OpenLogin()
        {
            m_LoginFB.interactable = true;
            m_LoginGuest.interactable = true;
        }

        public void OpenNameInput()
        {
            m_EnterName.SetActive(true);
        }

        public void CloseNameInput()
        {
            m_EnterName.SetActive(false);
            OpenLogin();
        }

        private void OnEndEdit(string textInput)
        {
            textInput = textInput.Trim();
            int length = textInput.Length;
        }

        public void ReactiveInput()
        {
            // Gives keyboard focus back to the name field.
            m_NameInput.ActivateInputField();
        }

        public string GetNameInput()
        {
            // Returns the field's text as typed, with no trimming.
            return m_NameInput.text;
        }
    }   
}
