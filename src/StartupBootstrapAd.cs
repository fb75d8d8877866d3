using UnityEngine;
using UnityEngine.UI;

//SUMMARY: Structure to hold all assets required to build an ad panel on startup
[System.Serializable]
public class OurLocalGameAdAssets
{
    public string appTitle;
    public Sprite appImageSprite;
    public string appStorePage;
}


/// <summary>
/// Shows one random entry from localBootStrapAds at startup and pauses time while it is up. Every
/// exit sets timeScale back to 1, destroys the panel and clears the fader's bStrapper reference.
/// </summary>
public class StartupBootstrapAd : MonoBehaviour
{

    //SECTION: All public values for checks and builds, etc for the AD UI Panel
    //Public value to turn off AD UI Panel
    public bool disableBootstrapper = false;

    //Public value to assign designer made sprites to randomly choose from and display
    [Space(10)]
    public OurLocalGameAdAssets[] localBootStrapAds;

    //Specific values to make sure we are ready to display our ad panel
    //Lets us know if we are ready to show an ad panel
    private bool adIsReady = false;

    //Lets us check to make sure an ad panel isn't already showing
    private bool adIsBeingShown = false;

    //Public values to allow us to enable/disable GameObjects to show or hide our UI Panel
    [Space(10)]
    public GameObject bootstrappingAdPanel;         //Main UI GameObject Parent (Dark filter, screen size)
    public GameObject bootstrappingAdPanelChild;    //Second Child of UI GameObject (Box with random ad image and buttons)

    //Public value to edit the image in these GameObjects
    public Image mainAdImage;

    //The number of apps we want to display
    private int numOfAppsToShow;


    //Public's for the button actions
    public Button mainAdButton;
    public Button adXButton;

    //END OF SECTION: All public values for checks and builds, etc for the AD UI Panel


    //Private value for storing the index of the currently shown ad
    private int currentAdIndex;

    //Private count of the ads available to show
    private int numOfAdsAvailable;

    //Before the UI Panel is shown, we will assign our events to the buttons and begin to check if there are any local assets to show on startup
    public void OnEnable()
    {
        //First we will check if our Bootstrapper is Disabled
        if (disableBootstrapper == true)
        {
            Time.timeScale = 1;
            bootstrappingAdPanel.SetActive(false);
            DestroyComponent();
            FaderReferenceSetup.ourFaderReference.bStrapper = null;

        }
        //Otherwise we will lets our buttons now know what to tell our script to do, then call our functions to start building our lists
        else
        {
            //Count our ads and set a Random App to display
            mainAdButton.onClick.AddListener(GoToStorePage);
            adXButton.onClick.AddListener(CloseAd);
            StartBootStrapAd();
        }

    }

    //Check the lists for any apps to show and if there are, choose a random one to start with
    //First count the ads
    public void StartBootStrapAd()
    {
        // Leaves numOfAdsAvailable at the array length, the exclusive upper bound for the random
        // pick.
        for (int i = 0; i < localBootStrapAds.Length; i++)
        {
            numOfAdsAvailable += 1;
        }

        ShowRandomLocalAssets();
    }

    //We start by showing a random app in our list
    public void ShowRandomLocalAssets()
    {
        if (numOfAdsAvailable != 0)
        {
            // Gameplay is paused while the panel is shown. Both buttons restore timeScale 1.
            Time.timeScale = 0;
            // The int overload of Range excludes the maximum, so three ads give an index from 0 to
            // 2.
            currentAdIndex = Random.Range(0, numOfAdsAvailable);
            mainAdImage.sprite = localBootStrapAds[currentAdIndex].appImageSprite;
            adIsReady = true;
        }
        else
        {
            // With no ads, time resumes and the panel is removed at once.
            Time.timeScale = 1;
            DestroyComponent();

            FaderReferenceSetup.ourFaderReference.bStrapper = null;
            adIsReady = false;
        }
    }

    public void DestroyComponent()
    {
        Destroy(bootstrappingAdPanel);
    }

    //Check each frame to make sure we have an ad ready, and that we haven't already shown it. If it's ready, we will activate the child GameObject (our AD UI Panel with Image and buttons) to show it
    public void Update()
    {
        // Runs once. Update still runs while timeScale is 0, so the box appears even though
        // gameplay is paused.
        if (adIsReady == true && adIsBeingShown == false)
        {
            bootstrappingAdPanelChild.SetActive(true);
            adIsBeingShown = true;
        }

    }

    //What to do when the Ad Button on the UI Panel is pressed. 
    public void GoToStorePage()
    {
        Time.timeScale = 1;
        //Launches the store page of the currently shown app
        Application.OpenURL(localBootStrapAds[currentAdIndex].appStorePage);
        // Destroy takes effect at the end of the frame, so the panel is hidden first to disappear
        // at once.
        bootstrappingAdPanel.SetActive(false);

        DestroyComponent();
        FaderReferenceSetup.ourFaderReference.bStrapper = null;
    }


    //What to do when the X Button on the UI Panel is pressed.
    public void CloseAd()
    {
        Time.timeScale = 1;
        bootstrappingAdPanel.SetActive(false);
        DestroyComponent();
        FaderReferenceSetup.ourFaderReference.bStrapper = null;
    }
}
