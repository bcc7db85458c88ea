/*
 * Swaps the required Button's image sprite to entries from its own sprite state on pointer down
 * and up.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Button))]
public class ButtonSpriteSwap : MonoBehaviour
{

	private Button m_Button;

	void Start ()
	{
		// Pointer calls that arrive before Start runs would find this field null.
		m_Button = GetComponent<Button> ();
	}

	public void OnPointerDown ()
	{
		m_Button.image.sprite = m_Button.spriteState.pressedSprite;
	}

	public void OnPointerUp ()
	{
		m_Button.image.sprite = m_Button.spriteState.disabledSprite;
	}
}
