/*
 * Turns a held UI button into auto-repeat: after 20 frames pressed while interactable, onClick
 * fires every fifth frame until release.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonPush : Button
{
	private void Update()
	{
		if (base.IsPressed() && this.interactable)
		{
			this.startTime++;
			if (this.startTime >= 20)
			{
				this.pressedTime++;
				if (this.pressedTime % 5 == 0)
				{
					this.pressedTime = 0;
					base.onClick.Invoke();
				}
				return;
			}
		}
		else
		{
			this.startTime = 0;
			this.pressedTime = 0;
		}
	}

	private int startTime;

	private int pressedTime;
}
