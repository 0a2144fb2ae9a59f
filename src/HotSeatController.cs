using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Hot seat setup screen. It holds the player count buttons and one chosen hill per slot, and Back
/// closes the choose-hill panel before leaving the screen.
/// </summary>
public class HotSeatController : MonoBehaviour, IBackAction {

    protected Globals globals;
    protected Animator anim_UI_Canvas_Overlay = null;
    protected GameObject UI_HotSeat_Choose_Hill = null;
    protected Canvas rivalryCanvas;
	protected Canvas overlayCanvas;

    public HillsManager hillsManager;
    protected RegionsManager regionsManager;
    protected LanguageController languageController;

	/// <summary>Number of players to be dispatched</summary>
    public int numberOfPlayers = 2;
    private List<GameObject> buttons = new List<GameObject>();

    protected int slotId;
    /// <summary>Called once the content size fitters of the choose hill panel have been disabled</summary>
    protected Action OnContentSizeFitterDisabled;
    /// <summary>The choosed hills dictionary regarding the slot Id</summary>
    protected Dictionary<int, string> choosedHills = new Dictionary<int, string>();
    /// <summary>The hills sprites dictionary, going from the sprite name without number at the end to the sprite itselft</summary>
    protected Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();


    protected virtual void DefineConnections() {
        UI_HotSeat_Choose_Hill = GameObject.Find("UI_HotSeat_Choose_Hill");
    }
    protected virtual void Awake()
    {
        globals = FindObjectOfType<Globals>();
        anim_UI_Canvas_Overlay = GameObject.Find("UI_Canvas_Overlay").GetComponent<Animator>();
        rivalryCanvas = GameObject.Find("UI_Rivalry").GetComponent<Canvas>();
		overlayCanvas = GameObject.Find("UI_Canvas_Overlay").GetComponent<Canvas>();

        //We need one GameObject per button representing each type of players
        // 2 - 3 - 4 - 5 - 6 - 7 - 8
        for (int i = 2; i <= 8; i++){
            GameObject go = GameObject.Find("Button" + i);
            buttons.Add(go);
        }

        // DefineConnections must run before createChooseHill, which reads UI_HotSeat_Choose_Hill.
        // Subclasses override it to find their own panel.
        DefineConnections();

        hillsManager = new HillsManager();
        regionsManager = new RegionsManager();
        languageController = Singleton<LanguageController>.instance;

        // Sprites must be loaded before checkUnlockedLevels or ChooseHill index into the
        // dictionary.
        loadSprites();

        this.createChooseHill();
        this.setPlayersNumber(numberOfPlayers);

    }


    protected void loadSprites(){
        List<Hill> hills = hillsManager.GetAllHills();
        for (int i = 0; i < hills.Count; i++) {
            // Each hill sprite name yields two keys, e.g. "x" -> "x_1" and "x_2". Hills sharing a
            // sprite load it only once.
            if (!this.sprites.ContainsKey(hills[i].sprite + "_1")) {
                this.sprites[hills[i].sprite + "_1"] = Resources.Load<Sprite>("Rivalry/"+hills[i].sprite + "_1");
                this.sprites[hills[i].sprite + "_2"] = Resources.Load<Sprite>("Rivalry/" + hills[i].sprite + "_2");

            }
        }
    }
    /// <summary>
    /// Unlock all the hills that has to be unlocked to dispatch
    /// </summary>
    private void checkUnlockedLevels(){
        // Call to the method to review the unlocked hills        
        this.hillsManager.CheckUnlockedLevels();



        //Find the content of the scroll view hot seat choose hill
        Transform content = this.UI_HotSeat_Choose_Hill.GetComponent<RectTransform>().Find("bg_blue").GetComponent<RectTransform>().Find("ScrollViewHotSeatChooseHill").GetComponent<RectTransform>().Find("Viewport").GetComponent<RectTransform>().Find("Content").transform;
        for (int i = 0; i < content.childCount; i++){

            //Searching per each region the number of hills unlocked
            Transform grid = content.GetChild(i).Find("Grid");
            for (int j = 0; j < grid.childCount; j++){

                //Obtaining the hill object
                GameObject go = grid.GetChild(j).gameObject;
                // Child names are hill ids assigned in createChooseHill, so any other child name
                // makes int.Parse throw.
                Hill h = this.hillsManager.GetHill(int.Parse(go.name));
                // Unlocked hills get white text and the "_1" sprite. Locked ones only lose
                // interactivity, and nothing here reverts a hill already shown as unlocked.
                if (!h.isLocked){
                    //unlocking the hill
                    RectTransform rt = go.GetComponent<RectTransform>();

                    go.GetComponent<Button>().interactable = true;
                    rt.Find("HillName").GetComponent<Text>().color = new Color32(255,255,255,255);
                    rt.Find("HillKPoint").GetComponent<Text>().color = new Color32(255,255,255,255);
                    rt.GetComponent<Image>().sprite = this.sprites[h.sprite + "_1"];
                }else{
                    // Disable the button to avoid pick it
                    go.GetComponent<Button>().interactable = false;
                }

            }
        }
    }
    /// <summary>
    /// Create the choose hill panel with the data of the hills
    /// </summary>
    protected virtual void createChooseHill()
    {
        //Top of the choose  Hill panel, in order to access to the
        GameObject content = this.UI_HotSeat_Choose_Hill.GetComponent<RectTransform>().
            Find("bg_blue").GetComponent<RectTransform>().
            Find("ScrollViewHotSeatChooseHill").GetComponent<RectTransform>().
            Find("Viewport").GetComponent<RectTransform>().
            Find("Content").gameObject;

        //Loading the prefabs used to instantiate a World name Block and just a Hill block
        GameObject uiHeader = Resources.Load<GameObject>("UI/UI_HotSeat_Group");
        GameObject hillMiniature = Resources.Load<GameObject>("UI/UI_Hill_Miniature2");

        List<Region> regions = regionsManager.GetSortedRegionsById();
        for (int i = 0; i < regions.Count; i++){

            //Instantiate a World name
            GameObject header = Instantiate(uiHeader, content.transform);
            header.GetComponentInChildren<Text>().text = languageController.GetLocalizedStringWithNewLineCharacters(regions[i].worldName);

            // Obtain the Grid panel where the the hills miniatures will be placed
            GameObject grid = header.GetComponent<RectTransform>().Find("Grid").gameObject;

            // Obtain the hills inside regions[i].worldName
            List<Hill> hills = hillsManager.GetHillsSortedByHillPositionInWorld(regions[i].worldName);
            for (int j = 0; j < hills.Count; j++){

                //Instantiate the hill miniature into the Grid
                GameObject go = Instantiate(hillMiniature, grid.transform);

                // Name of the gameobject is the Id of the hill
                go.name = hills[j].id.ToString();

                //Complete the informatitoon of the hill miniature
                RectTransform rt = go.GetComponent<RectTransform>();

                rt.Find("HillName").GetComponent<Text>().text = hills[j].name.ToUpper();
                rt.Find("HillKPoint").GetComponent<Text>().text = "K " + hills[j].constructionPoint.ToString();

                // go is a new variable on each iteration, so each listener passes its own hill id.
                go.GetComponent<Button>().onClick.AddListener(() => onClickHill(go.name));
            }
        }

        // Sizes are frozen one frame later, after the content size fitters have laid out the new
        // children.
        StartCoroutine(delayDisableContentSizeFitter(content));
    }

    /// <summary>Makes the calculations for the size of the grids and its content to assign it right size, then disable the content size fitter</summary>
    /// <param name="content">UI_HotSeat_Choose_Hill>bg_blue>ScrollViewHotSeatChooseHill>Viewport>Content</param>
    public IEnumerator delayDisableContentSizeFitter(GameObject content) {
        //We have to wait until the end of the frame, where the the content's gameobject has been reescaled with the content size fitter
        yield return new WaitForEndOfFrame();
        //We save height in order to set the correct size for the following disabled content size fitter
        RectTransform rt = content.GetComponent<RectTransform>();
        // The height is read while the fitter is still active. Writing it back to sizeDelta keeps
        // the same size once the fitter is off.
        int height = (int)rt.rect.height;
        // We disable the component
        content.GetComponent<ContentSizeFitter>().enabled = false;
        // We set the delta height size
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);

        // Each child of Content is a region header with its own fitter and a Grid with another.
        // Both are frozen the same way, and a child missing either one throws.
        for (int i = 0; i < rt.childCount; i++) {
            //We search for the childs objects that are the regions miniature
            GameObject region_miniature = rt.GetChild(i).gameObject;
            RectTransform region_miniature_rt = region_miniature.GetComponent<RectTransform>();
            //to update the delta height size, we have to save firt the right value
            int height_region_miniature = (int)region_miniature_rt.rect.height;
            // We disable the component
            region_miniature.GetComponent<ContentSizeFitter>().enabled = false;
            //We set the delta height size
            region_miniature_rt.sizeDelta = new Vector2(region_miniature_rt.sizeDelta.x, height_region_miniature);

            //Searching for the gridComponent who contains the hills
            GameObject grid = region_miniature_rt.Find("Grid").gameObject;
            RectTransform grid_rt = grid.GetComponent<RectTransform>();
            //to update the delta height size, we have to save firt the right value
            int height_grid_component = (int)grid_rt.rect.height;
            grid.GetComponent<ContentSizeFitter>().enabled = false;
            grid_rt.sizeDelta = new Vector2(grid_rt.sizeDelta.x, height_grid_component);
        }
        // Notifies subscribers only after every fitter has been disabled and the sizes are fixed.
        if (this.OnContentSizeFitterDisabled != null) {
            this.OnContentSizeFitterDisabled();
        }

    }

    public void onClickRandomHills(){
        // Fills slots 0 to 6.
        int numberOfHillSlots = 7;

        //We store the ids of the unlocked hills as many times as needed to have at least one value per hill slot
        List<string> numbers = new List<string>();
        //We calculate the list of unlocked hills to be selected as random hill
        List<Hill> unlockedHills = hillsManager.GetUnlockedAllHills();
        // Each pass appends every unlocked id, so with 3 unlocked hills the list holds 9 ids and
        // duplicates are possible. It needs at least one unlocked hill to grow.
        while (numbers.Count < numberOfHillSlots){
            for (int i = 0; i < unlockedHills.Count; i++){
                numbers.Add(unlockedHills[i].id.ToString());
            }
        }

        //Shuffle the list and we pick the first 7 elements, and "click" onto it
        this.shuffleList(numbers);

        // for to pick the first 7 numbers and get the selected rivalry
        for (int i = 0; i < numberOfHillSlots; i++){
            //We set slotId value to be use!
            slotId = i;
            // ChooseHill reads slotId, so slotId must be set before each call. It is left at 6
            // afterwards.
            ChooseHill(numbers[i]);
        }
        // We play the button sound
        Singleton<AudioController>.instance.Play("snd_button");
    }

    //Generic Fisher-Yates shuffle
    private void shuffleList<T>(List<T> list){
	    // Random.Range with ints excludes the upper bound, so r lies in [i, count-1]. The last
	    // element needs no swap of its own.
	    int count = list.Count;
	    int last = count - 1;
	    for (int i = 0; i < last; ++i){
            int r = UnityEngine.Random.Range(i, count);
		    T tmp = list[i];
		    list[i] = list[r];
		    list[r] = tmp;
	    }
    }


    public void onClickHill(string id){
        // We play the button sound
        Singleton<AudioController>.instance.Play("snd_button");
        this.ChooseHill(id);
    }

    /// <summary>
    /// Choose the specific hill using the id number of the hill
    /// </summary>
    /// <param name="id">Id number of the hill</param>
    protected virtual void ChooseHill(string id)
    {
        // Choosing again for a filled slot replaces its hill.
        this.choosedHills[slotId] = id;

        // Start becomes available as soon as any slot holds a hill.
        this.gameObject.GetComponent<RectTransform>().Find("Buttons").GetComponent<RectTransform>().Find("ButtonStart").GetComponent<Button>().interactable = true;

        // FadeOut is only triggered when the panel's Canvas is enabled, as during random fill with
        // the panel hidden.
        if (this.UI_HotSeat_Choose_Hill.GetComponent<Canvas>().enabled){
            this.hideChooseHillPanel();
        }

        Hill hill = this.hillsManager.GetHill(int.Parse(id));
        
        // Slot miniatures are found by name, e.g. slot 3 -> "UI_Hill_Miniature_3".
        GameObject go = GameObject.Find("UI_Hill_Miniature_" + this.slotId);
        GameObject imagen = go.GetComponent<RectTransform>().Find("Image").gameObject;
        // Slots show the "_2" sprite variant, while the choose-hill list uses "_1".
        imagen.GetComponentInChildren<Image>().sprite = this.sprites[hill.sprite + "_2"];
        RectTransform image_rt = imagen.GetComponent<RectTransform>();
        image_rt.Find("HillName").GetComponent<Text>().text = hill.name.ToUpper();
        image_rt.Find("HillKPoint").GetComponent<Text>().text = "K " + hill.constructionPoint.ToString();
        go.GetComponent<Animator>().SetTrigger("FadeIn");
    }

    protected virtual void Update()
    {

    }

    /// <summary>
    /// Set the number of player for the index number in the list of buttons, da defined at the top.
    /// </summary>
    /// <param name="number">Number of players.</param>
    public void setPlayersNumber(int number){
        this.numberOfPlayers = number;

        for (int i = 0; i < buttons.Count; i++){
            string buttonName = buttons[i].name;
            if (int.Parse(buttonName[buttonName.Length-1].ToString()) == this.numberOfPlayers){
                this.setClickedStateButton(buttons[i]);
            }else{
                this.setUnclickedStateButton(buttons[i]);
            }
        }
    }
    public void playSound(){
        FindObjectOfType<AudioController>().Play("snd_button");
    }

    private void setUnclickedStateButton(GameObject g){
        g.GetComponent<RectTransform>().Find("clicked").gameObject.SetActive(false);
    }
    private void setClickedStateButton(GameObject g){
        g.GetComponent<RectTransform>().Find("clicked").gameObject.SetActive(true);
    }

    public virtual void onClickStart()
    {
        //We create the name of the player short the name
        LanguageController lc = FindObjectOfType<LanguageController>();
        string playerName = lc.GetLocalizedString("PlayerNameHotSeat");

        List<string> players = new List<string>();
        // Players are numbered from 1, e.g. three players give "<name> 1" to "<name> 3".
        for (int i = 0; i < numberOfPlayers; i++) {
            players.Add(playerName + " " + (i+1));
        }

        //We load the slots with the hills
        List<string> hills = choosedHills.OrderBy(x => x.Key).Select(x => x.Value).ToList();
        
        globals.gameInfo = new GameInfo(GameType.HOTSEAT, hills, players, false, 0);

        FindObjectOfType<AudioController>().MuteBackgroundMusic();
        Singleton<AudioController>.instance.Play("snd_button");

        AnalyticsController.GameModeEvents(AnalyticsController.GameModeEvent.HotPhoneGameCreated);
    }

    public virtual void onClickBack() {
        // We play the button sound
        FindObjectOfType<AudioController>().Play("snd_button");

        this.GetComponent<Animator>().SetTrigger("FadeOut");
        FindObjectOfType<MainMenuMapController>().ShowTopBar();
        LastActiveMenu.Set(LastActiveMenu.Menu.FriendsRivalry);
        // Leaving the screen removes it from Back handling that init registered.
        Singleton<Globals>.instance.backManager.UnregisterObject(this);
    }

    /// <summary>
    /// Back closes the choose-hill panel first. Only a Back with the panel hidden leaves the
    /// screen.
    /// </summary>
    public void OnBackAction() {
        if (this.UI_HotSeat_Choose_Hill.GetComponent<Canvas>().enabled) {
            this.hideChooseHillPanel();
        } else {
            this.onClickBack();
        }
    }


	public void init(){
		// Lock state is re-read here rather than in Awake, so unlocks made since creation are
		// reflected.
		this.checkUnlockedLevels();
        Singleton<Globals>.instance.backManager.RegisterObject(this);
    }

	public void endAnimation(){
		Destroy(this.gameObject);
	}
    /// <summary>
    /// Show the choose hill panel regarding to the slot clicked in the hot seat main panel
    /// </summary>
    /// <param name="slot_id">Slot identifier.</param>
	public void showChooseHillPanel(int slot_id){
        this.slotId = slot_id;
        this.UI_HotSeat_Choose_Hill.GetComponent<Animator>().SetTrigger("FadeIn");
        Singleton<Globals>.instance.backManager.RegisterObject(this);
        Singleton<AudioController>.instance.Play("snd_button");
	}
	public void hideChooseHillPanel(){
        this.UI_HotSeat_Choose_Hill.GetComponent<Animator>().SetTrigger("FadeOut");
	}
    /// <summary>
    /// Onclicks the delete button, remove the hill from the slot
    /// </summary>
    /// <param name="slotId">Slot identifier.</param>
    public virtual void onClickDeleteButton(int slotId)
    {
        // Removing a slot that holds no hill leaves the dictionary unchanged. Start is disabled
        // once no slot remains.
        this.choosedHills.Remove(slotId);
        if (this.choosedHills.Count <= 0){
            this.gameObject.GetComponent<RectTransform>().Find("Buttons").GetComponent<RectTransform>().Find("ButtonStart").GetComponent<Button>().interactable = false;
        }
        GameObject go = GameObject.Find("UI_Hill_Miniature_" + slotId);
        // Clears a pending FadeIn so it cannot fire after this FadeOut.
        go.GetComponent<Animator>().ResetTrigger("FadeIn");
        go.GetComponent<Animator>().SetTrigger("FadeOut");
        Singleton<AudioController>.instance.Play("snd_button");
    }
	public virtual void DisableLowerCanvas()
    {
        rivalryCanvas.enabled = false;
		overlayCanvas.enabled = false;
	}

	public virtual void EnableLowerCanvas()
    {
        rivalryCanvas.enabled = true;
		overlayCanvas.enabled = true;
	}
}
