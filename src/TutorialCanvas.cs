using UnityEngine;

public class TutorialCanvas : MonoBehaviour
{
    public GameObject tutorialCavas;
    public CanvasGroup tutorialCanvasGroup;

    //This is the first thing that is called after the player selects mission mode from main menus. We will see if this if the players first time playing
    public void CallForTutorialCanvas()
    {
        Debug.Log("CallForTutorialCanvas");
        // GetInt returns 0 when "showedTut" was never set, so the tutorial shows on the first run.
        if (PlayerPrefs.GetInt("showedTut") == 1)
        {
            //If it is their second time, we will destroy the tutorial canvas GameObject
            DestroyTutorialCanvas(0f);
        }
        else
        {
            //If it is the first time show it, and make sure the new tutorial image is showing
            ActivateCanvas();
        }
    }


    //Everything that happens when you press the "Got it" button on the tutorial canvas
    public void GotItButtonPressed()
    {
        DeactivateCanvas();
        UIManager.Instance.FadeTitlePanel();
        // The interstitial is requested only when one is not already ready, and before the game
        // starts.
        if(!ScreenFaderSingleton.Instance.IsInterstisialsAdReady)
        {
            ScreenFaderSingleton.Instance.LoadInterstitialAd();
        }
        GameController.Instance.StartGame();
    }

    //Will activate the tutorial canvas image
    public void ActivateCanvas()
    {
        // Visibility, input and raycast blocking are set together. DeactivateCanvas reverses all
        // three.
        tutorialCanvasGroup.alpha = 1f;
        tutorialCanvasGroup.interactable = true;
        tutorialCanvasGroup.blocksRaycasts = true;
    }

    //Get rid of the tutorial canvas image by hiding it and deactivating the gameObject in the hierarchy. Will also call our destroy method to remove the tutorial GameObject
    public void DeactivateCanvas()
    {
        tutorialCanvasGroup.interactable = false;
        tutorialCanvasGroup.blocksRaycasts = false;
        tutorialCanvasGroup.alpha = 0f;

        tutorialCavas.SetActive(false);
        DestroyTutorialCanvas(1);

    }
   
    //We will then Destroy the GameObject
    private void DestroyTutorialCanvas(float time)
    {

        // The flag is written on every path to destruction, so the tutorial shows once whether it
        // was seen or skipped.
        PlayerPrefs.SetInt("showedTut", 1);
        Destroy(tutorialCavas, time);
    }

}
