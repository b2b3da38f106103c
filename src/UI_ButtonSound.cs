/*
 * Plays UI sounds through GameManager.SoundSystem when a selectable is selected or submitted. A
 * static flag shared by all instances lets one select sound silence the next select event on any
 * button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class UI_ButtonSound : MonoBehaviour, ISelectHandler, ISubmitHandler
{
    public static bool selectIsMuted = false;

    [Header("On Selected")] 
    public bool shouldPlayOnSelected = true;
    [ShowIf("shouldPlayOnSelected")]
    public SFX_Object SFX_OnSelected;
    public bool shouldDisableNextSelect;

    [Space] 
    
    [Header("On Clicked")]
    public bool shouldPlayOnClicked = true;
    [ShowIf("shouldPlayOnClicked")]
    public SFX_Object SFX_OnClicked;

    public void OnSelect(BaseEventData eventData)
    {
        // The muted select is used up: the flag is cleared and nothing plays, so exactly one
        // select is silenced.
        if (selectIsMuted)
        {
            selectIsMuted = false;
            return;
        }

        if(!shouldPlayOnSelected)
            return;
        
        GameManager.SoundSystem.PlayUI_SFX(SFX_OnSelected);

        // Set after this sound plays, so the next OnSelect on any UI_ButtonSound stays silent.
        if (shouldDisableNextSelect)
        {
            selectIsMuted = true;
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        if(!shouldPlayOnClicked)
            return;
        
        GameManager.SoundSystem.PlayUI_SFX(SFX_OnClicked);
    }
}
