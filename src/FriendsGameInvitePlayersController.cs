/*
 * Hill-choosing panel for a friends game, built on the HotSeatController flow with one player.
 * Awake creates the hill and region managers, loads sprites and builds a list of hill buttons
 * grouped by region. After the content size fitter is disabled, the OnContentSizeFitterDisabled
 * event deactivates the panel. Choosing a hill stores its id in choosedHills under the current
 * slotId, asks FriendsList to recheck the start button and fills that slot's miniature. Deleting a
 * slot removes it and fades the miniature out. GetHillsID returns the chosen ids in slot order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FriendsGameInvitePlayersController : HotSeatController
{
    private Animator animator;
    private FriendsList friendsList;
    public Button startButton;
    public UnityAction cancelAction;
    /// <summary>
    /// Hills whose id string equals this value get no button in the list.
    /// </summary>
    string idToCheck = "0";
    private bool hillsReady = false;

    protected override void Awake()
    {
        Debug.Log("friends game awake");

        globals = FindObjectOfType<Globals>();
        numberOfPlayers = 1;
        hillsManager = new HillsManager();
        regionsManager = new RegionsManager();
        languageController = Singleton<LanguageController>.instance;

        DefineConnections();
        loadSprites();

        //closing
        OnContentSizeFitterDisabled += DisableSelf;
        
        createChooseHill();

        FindStartButton();
    }
    protected void FindStartButton()
    {
        Transform root = transform.root;
        startButton = GetComponentFromChild.GetComponentFromNamedChild<Button>(root.gameObject,"ButtonStart");
    }

    protected void Start()
    {
        // Replaces the button found in Awake by searching the root with the "ButtonStart" child of
        // this object's parent.
        startButton = transform.parent.Find("ButtonStart").gameObject.GetComponent<Button>();
        friendsList = FindObjectOfType<FriendsList>();
    }

    protected override void DefineConnections()
    {
        UI_HotSeat_Choose_Hill = transform.Find("UI_FriendsGameInvitePlayers_Choose_Hill").gameObject;
        animator = GetComponent<Animator>();
    }

    public override void onClickBack()
    {
        // cancelAction must be assigned before the back button is used, because it is invoked
        // without a check.
        cancelAction();
        Singleton<Globals>.instance.backManager.UnregisterObject(this);
    }

    public override void DisableLowerCanvas()
    {

    }

    public override void EnableLowerCanvas()
    {
        
    }

    protected override void ChooseHill(string id)
    {
        // A slot that already has a hill is overwritten, so each slot keeps one hill id.
        choosedHills[slotId] = id;

        hillsReady = true;
        friendsList.CheckStartButton();

        // Closes the hill list only if its canvas is showing.
        if (UI_HotSeat_Choose_Hill.GetComponent<Canvas>().enabled)
        {
            hideChooseHillPanel();
        }

        Hill hill = hillsManager.GetHill(int.Parse(id));

        // Get FacebookHillMiniature GameObject
        GameObject hillGameObject = GameObject.Find("UI_Hill_Miniature_FB_" + slotId);
        // Get variant 2 of FacebookHillMiniature
        GameObject hillVariant = hillGameObject.GetComponent<RectTransform>().Find("Image").gameObject;
        // Set hill image for FacebookHillMiniature 
        hillVariant.GetComponentInChildren<Image>().sprite = sprites[hill.sprite + "_2"];
        // The miniature sprite is looked up under the hill's sprite name with "_2" appended, so
        // that key must exist in sprites.
        Transform hillPanel = hillVariant.GetComponent<RectTransform>();
        // Set hill name
        hillPanel.Find("HillName").GetComponent<Text>().text = hill.name.ToUpper();
        // Set hill constructionPoint
        hillPanel.Find("HillKPoint").GetComponent<Text>().text = "K " + hill.constructionPoint;
        // Trigger fade in animation
        hillGameObject.GetComponent<Animator>().SetTrigger("FadeIn");
    }

    public override void onClickDeleteButton(int slotId)
    {
        Debug.Log("delete slot_id:" + slotId);

        choosedHills.Remove(slotId);

        // Only removing the last chosen hill disables the start button. Otherwise the button keeps
        // its current state.
        if (choosedHills.Count <= 0)
        {
            startButton.interactable = false;
            hillsReady = false;
        }

        // Get FacebookHillMiniature GameObject
        GameObject gameObject = GameObject.Find("UI_Hill_Miniature_FB_" + slotId);
        // Reset trigger then set fadeOut animation
        gameObject.GetComponent<Animator>().ResetTrigger("FadeIn");
        gameObject.GetComponent<Animator>().SetTrigger("FadeOut");
    }

    public override void onClickStart()
    {
    }

    protected override void createChooseHill()
    {
        // Walks the fixed child path bg_blue/ScrollViewHotSeatChooseHill/Viewport/Content. Find
        // returns null if any name is missing, and the next call then throws.
        GameObject content = UI_HotSeat_Choose_Hill.GetComponent<RectTransform>().Find("bg_blue").GetComponent<RectTransform>().Find("ScrollViewHotSeatChooseHill").GetComponent<RectTransform>().Find("Viewport").GetComponent<RectTransform>().Find("Content").gameObject;

        //ładowanie elementu listy
        GameObject groupPrefab = Resources.Load<GameObject>("UI/UI_HotSeat_Group");
        GameObject hillPrefab = Resources.Load<GameObject>("UI/UI_Hill_Miniature2");

        List<Region> regions = regionsManager.GetSortedRegionsById();
        for (int i = 0; i < regions.Count; i++)
        {
            //create group
            GameObject worldGameObject = Instantiate(groupPrefab, content.transform);
            worldGameObject.GetComponentInChildren<Text>().text = languageController.GetLocalizedStringWithNewLineCharacters(regions[i].worldName);
            GameObject grid = worldGameObject.GetComponent<RectTransform>().Find("Grid").gameObject;

            List<Hill> currentHills = hillsManager.GetHillsSortedByHillPositionInWorld(regions[i].worldName);

            for (int j = 0; j < currentHills.Count; j++)
            {
                //create hills miniatures
                if (currentHills[j].id.ToString() != idToCheck)
                {
                    GameObject hill = Instantiate(hillPrefab, grid.transform);

                    // The button's name holds the hill id, and the click listener reads hill.name
                    // when clicked to pass that id to onClickHill.
                    hill.name = "" + currentHills[j].id;
                    Transform trans = hill.GetComponent<RectTransform>().transform;
                    trans.Find("HillName").GetComponent<Text>().text = currentHills[j].name.ToUpper();
                    trans.Find("HillKPoint").GetComponent<Text>().text = "K " + currentHills[j].constructionPoint;
                    hill.GetComponent<Button>().onClick.AddListener(() =>
                        onClickHill(hill.name)
                    );
                }
            }
        }

        // Disabling the fitter is left to a coroutine so the layout can size itself first. Its
        // completion event then hides the panel through DisableSelf.
        StartCoroutine(delayDisableContentSizeFitter(content));
    }

    public void AutoDeactivate()
    {
        // Deactivates only when the animator's MoveIn flag is false, so the panel stays active
        // while it is meant to be shown.
        if (!animator.GetBool("MoveIn"))
        {
            gameObject.SetActive(false);
        }
    }

    public List<string> GetHillsID()
    {
        // Orders by slot key, so slots {2:"7", 0:"3"} give ["3", "7"].
        return choosedHills.OrderBy(x => x.Key).Select(x => x.Value).ToList();
    }

    public void ClearHillsList()
    {
        choosedHills.Clear();
        hillsReady = false;
    }

    public bool AreHillsReady()
    {
        return hillsReady;
    }

    public void DisableSelf()
    {
        gameObject.SetActive(false);
    }
}
