/*
 * Routes a tray state change to exactly one kind of button. The flags are checked in order
 * isBottom, isDecoBottom, isTopingBottom, isGlazing; the first one set wins, and with none set the
 * main tray and back buttons are used. ChangeTrayBtn swaps visuals and flags through each button's
 * ChangeButton, while ChangeBottomDecoTrayBtn only flips the deco or topping button's position
 * flag.
 */
using UnityEngine;

public class TrayButtonChange : MonoBehaviour 
{
	public TrayButton trayBtn;

	public BackButton backBtn;

	public GlazingToolButton glazingToolBtn;

	public TrayBottomButton trayBottomBtn;
	
	public TrayBottomDecoButton trayDecoBottomBtn;

	public BottomTopingDecoButton trayTopingBottomBtn;
	
	public bool isBottom;
	
	public bool isDecoBottom;

	public bool isTopingBottom;

	public bool isGlazing;

	public void ChangeTrayBtn()
	{	
		if (isBottom) 
		{
			// 장식 쟁반이 열려 있을 경우 Change 
			if(DecoDishJojulja.Instance != null)
			{
				if(trayBottomBtn != null)
				{
					trayBottomBtn.ChangeButton();
				}

			}
			// 장식 화면이 아닐 경우 Change
			else
			{
				// Outside the deco screen trayBottomBtn is called without a null check, so it must
				// be assigned when isBottom is set.
				trayBottomBtn.ChangeButton();
			}
		} 
		else if(isDecoBottom)
		{
			// The deco bottom button is only changed while a DecoDishJojulja instance exists;
			// otherwise nothing happens.
			if(DecoDishJojulja.Instance != null)
			{	
				if(trayDecoBottomBtn != null)
				{	
					trayDecoBottomBtn.ChangeButton();
				}
			}
		
		}
		else if(isTopingBottom)
		{
			if(TopingController.Instance != null)
            {
				if(trayTopingBottomBtn != null)
				{	
					trayTopingBottomBtn.ChangeButton();
				}
            }
        }
		else if(isGlazing)
		{
			if(GlazingController.Instance != null)
            {
				if(glazingToolBtn != null)
				{
					glazingToolBtn.ChangeButton();	
				}
            }
		}
		else
		{
			// With no flag set, both the tray and back buttons change together, keeping them in
			// step.
			if(DecoDishJojulja.Instance != null)
			{
				if(trayBtn != null)
				{
					trayBtn.ChangeButton();
				}
				if(backBtn != null)
				{
					backBtn.ChangeButton();
				}
			}
			else
			{
				// Outside the deco screen both references are required.
				trayBtn.ChangeButton();
				backBtn.ChangeButton();
			}
		}
	}

	public void ChangeBottomDecoTrayBtn()
	{
		// 장식 에서 쟁반이 열려 있을 경우 Change 
		if(DecoDishJojulja.Instance != null)
		{
			if(trayDecoBottomBtn != null)
			{
				trayDecoBottomBtn.ChangePos();	
			}
			
		}
		else if(TopingController.Instance != null)
		{
			if(trayTopingBottomBtn != null)
			{
				trayTopingBottomBtn.ChangePos();	
			}
			
		}
		
	}
}
