/*
 * Fills a panel with the four item counts of an IapItem and shows or hides it. Init must run
 * before Show, because Show writes into Text fields that Init finds by child position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORLAVIA
{
    public class EffectPack : MonoBehaviour
    {

        private Text m_Diamond;
        private Text m_Lightning;
        private Text m_AddBall;
        private Text m_Undo;

        public void Init()
        {
            Transform content = transform.GetChild(0);
            // Each of the four rows under the first child keeps its count label as its own second
            // child.
            m_Diamond = content.GetChild(0).GetChild(1).GetComponent<Text>();
            m_Lightning = content.GetChild(1).GetChild(1).GetComponent<Text>();
            m_AddBall = content.GetChild(2).GetChild(1).GetComponent<Text>();
            m_Undo = content.GetChild(3).GetChild(1).GetComponent<Text>();
        }

        public void Show(IapItem iapItem)
        {
            gameObject.SetActive(true);
            // Counts get an "x " prefix, so a Ruby of 5 reads "x 5".
            m_Diamond.text = "x " + iapItem.Ruby;
            m_Lightning.text = "x " + iapItem.Lightning;
            m_AddBall.text = "x " + iapItem.AddBall;
            m_Undo.text = "x " + iapItem.Undo;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
