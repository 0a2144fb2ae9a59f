/*
 * Builds the friend picker for a friends game. Once the Facebook controller has the friends list
 * with photos, one bar per friend is created under this object, each with a Friend component
 * holding its id, name, avatar and invited state. Clicking a bar toggles that friend in the
 * invited-id list and updates a counter that starts at 1 for the local player and caps at 6; when
 * the counter is full, the remaining bars are greyed out. The start button is enabled only once a
 * friend is invited and the hills controller reports its hills ready, and it is disabled again
 * when the count falls below 2. An empty friends list shows a placeholder panel instead, which is
 * removed when a real list is built.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Per-bar data for one friend. It is attached at runtime with AddComponent and filled through its
/// setters. colors records the bar's base scheme, so greying and restoring can pick the matching
/// palette.
/// </summary>
public class Friend : MonoBehaviour
{
    private string id;
    private string friendName;
    private Sprite avatar;

    /// <summary>
    /// The bar's second and third buttons, assigned in FillFriend. Only one of the two is shown at
    /// a time.
    /// </summary>
    public GameObject addButton;
    public GameObject addedButton;
    public FriendsList.ColorScheme colors;
    public bool added;

    public Friend(string _id, string _name, Sprite _avatar = null, bool _added = false)
    {
        id = _id;
        friendName = _name;
        avatar = _avatar;
        added = _added;
    }

    public string GetName()
    {
        return friendName;
    }

    public string GetId()
    {
        return id;
    }

    public Sprite GetAvatar()
    {
        return avatar;
    }

    public bool IsAdded()
    {
        return added;
    }

    public void SetName(string name)
    {
        friendName = name;
    }

    public void SetId(string id)
    {
        this.id = id;
    }

    public void SetAvatar(Sprite avatar)
    {
        this.avatar = avatar;
    }

    public void SetAdded(bool added)
    {
        this.added = added;
    }
}


public class FriendsList : MonoBehaviour
{
    private bool enabledAdding = true;
    /// <summary>
    /// Facebook ids of the friends currently invited, in click order. GetInvitedFriends hands out
    /// this same list.
    /// </summary>
    private List<string> invitedFriends;
    public enum ColorScheme { WHITE, BLUE };
    /// <summary>
    /// Each palette holds three colors in the order SetColorScheme applies them: bar background,
    /// name text, and the add button's image. The inactive palettes keep the background but grey
    /// the name and give the add button a translucent grey.
    /// </summary>
    private Color[] whiteActive = new Color[] { new Color32(255, 255, 255, 255), new Color32(28, 76, 159, 255), new Color32(255, 255, 255, 255) };
    private Color[] blueActive = new Color[] { new Color32(213, 232, 239, 255), new Color32(28, 76, 159, 255), new Color32(255, 255, 255, 255) };
    private Color[] whiteInactive = new Color[] { new Color32(255, 255, 255, 255), new Color32(154, 166, 173, 255), new Color32(98, 98, 98, 132) };
    private Color[] blueInactive = new Color[] { new Color32(213, 232, 239, 255), new Color32(154, 166, 173, 255), new Color32(98, 98, 98, 132)};
    /// <summary>
    /// Counts the local player plus the invited friends, so it starts at 1. The label shows it out
    /// of 6.
    /// </summary>
    private int chosenFriendsNumber = 1;
    private List<FacebookUser> allFriends;
    public GameObject bar;
    private FacebookController fbController;
    /// <summary>
    /// Set true by any invite, and set false whenever the count drops below 2 or the list is reset.
    /// CheckStartButton needs it before enabling the start button.
    /// </summary>
    private bool friendsListReady;
    private Button startButton;
    private FriendsGameInvitePlayersController hillsController;
    private Text chosenFriendsNumberText;

    /// <summary>
    /// If the photos are not downloaded yet, the view is built when the controller's event fires;
    /// otherwise it is built at once. The scene must contain a GameObject named ChosenNumber with a
    /// Text, and the hills controller supplies the start button.
    /// </summary>
    void Start()
    {
        fbController = FindObjectOfType<FacebookController>();
        invitedFriends = new List<string>();
        hillsController = FindObjectOfType<FriendsGameInvitePlayersController>();
        startButton = hillsController.startButton;
        chosenFriendsNumberText = GameObject.Find("ChosenNumber").GetComponent<Text>();

        if (!fbController.IsFriendsListDownloaded())
        {
            fbController.OnFriendsPhotosDownloaded += CreateFriendsListView;
        }
        else
        {
            CreateFriendsListView();
        }
    }

    public void CreateFriendsListView()
    {
        DisableLoadingIndicator();
        // Unsubscribing here keeps the event from rebuilding the view again. Removing a handler
        // that was never added is harmless for C# events.
        fbController.OnFriendsPhotosDownloaded -= CreateFriendsListView;

        allFriends = fbController.GetFriendsList();
        // An empty list shows the placeholder panel, and any non-empty list removes it.
        if (allFriends.Count != 0)
        {
            CreateList(allFriends);
        }
        else
        {
            CreateEmptyFriendsList();
        }
    }

    private void DisableLoadingIndicator()
    {
        // The spinner is searched for by name under the object three parents up, so this list must
        // sit at that depth. If no spinner is found, nothing is hidden.
        Transform load = transform.parent.parent.parent.FindDeepChild("LoadingIndicatorDark");

        if (load == null)
        {
            return;
        }

        if (load.gameObject == null)
        {
            return;
        }

        load.gameObject.SetActive(false);
    }

    private void CreateList(List<FacebookUser> friends)
    {
        RemoveFakeFriendsPanelIfExists();
        // Bars already shown are matched by id and skipped. A later call with more friends
        // therefore only appends new bars, and the invite-on-Facebook button is added once after
        // them.
        List<Friend> alreadyCreatedFriends = GetComponentsInChildren<Friend>().ToList();
        for (int i = 0; i < friends.Count; ++i)
        {
            FacebookUser friendToAdd = friends[i];
            if (alreadyCreatedFriends.Find(x => x.GetId() == friendToAdd.userId) == null)
            {
                CreateAndAddNewFriendToList(friendToAdd);
            }
        }
        AddInviteFriendsButton();
    }

    protected void CreateAndAddNewFriendToList(FacebookUser friendToAdd)
    {
        GameObject barInstance = Instantiate(bar);
        // SetParent keeps world scale by default, so the scale is reset to one right after
        // parenting.
        barInstance.transform.SetParent(transform);
        barInstance.transform.localScale = Vector3.one;
        Friend newFriend = barInstance.AddComponent<Friend>();
        FillFriend(newFriend, friendToAdd, barInstance);
        barInstance.GetComponentInChildren<Text>().text = newFriend.GetName();
        Sprite avatar = newFriend.GetAvatar();
        // Index 1 is used because GetComponentsInChildren returns the bar's own root Image first,
        // so the avatar goes into the first child image.
        barInstance.GetComponentsInChildren<Image>()[1].sprite = avatar;

        // The listener captures this bar's Friend, so each click toggles that friend.
        barInstance.GetComponent<Button>().onClick.AddListener(delegate { InviteFriend(newFriend); });

        // Bars alternate colors by position: sibling indexes 0, 2 and 4 get blue, and 1, 3 and 5
        // get white. Any invite button already under this object also counts as a sibling, so bars
        // appended later continue from after it.
        if (barInstance.transform.GetSiblingIndex() % 2 == 0)
        {
            SetColorScheme(blueActive, barInstance);
            newFriend.colors = ColorScheme.BLUE;
        }
        else
        {
            SetColorScheme(whiteActive, barInstance);
            newFriend.colors = ColorScheme.WHITE;
        }
    }

    protected void AddInviteFriendsButton()
    {
        // Looked up by the name assigned below, so only one such button is ever created here.
        if (transform.Find("InviteFriendsButton") == null)
        {
            GameObject fbButton = Instantiate(Resources.Load("FbGame/UI_InviteFriendsOnFbButton")) as GameObject;
            fbButton.name = "InviteFriendsButton";
            fbButton.transform.SetParent(transform);
            fbButton.transform.localScale = Vector3.one;
        }
    }

    protected void CreateEmptyFriendsList()
    {
        // Looked up by name, so repeated empty results create only one placeholder.
        if (transform.Find("FakeFriendsPanel") == null)
        {
            GameObject fakeFriendsPanelPrefab = Resources.Load<GameObject>("FbGame/UI_FakeFriendsPanel");
            GameObject fakeFriendsPanel = Instantiate(fakeFriendsPanelPrefab, transform);
            fakeFriendsPanel.name = "FakeFriendsPanel";
        }
    }

    private void RemoveFakeFriendsPanelIfExists()
    {
        Transform fakeFriendsPanelTransform = transform.Find("FakeFriendsPanel");
        if (fakeFriendsPanelTransform != null)
        {
            Destroy(fakeFriendsPanelTransform.gameObject);
        }
    }

    public void AddFriendsOnFB()
    {
        FacebookController fbController = FindObjectOfType<FacebookController>();
        fbController.InviteFriends();
    }

    /// <summary>
    /// Invites the friend if adding is allowed and they are not yet invited, and removes them if
    /// they are already invited. A click on an uninvited bar while adding is blocked does nothing,
    /// but the label and the block state are refreshed in every case.
    /// </summary>
    public void InviteFriend(Friend friend)
    {
        Debug.Log(friend);
        if (enabledAdding && !friend.IsAdded())
        {
            AddFriendToInvitingList(friend);
        }
        else if (friend.IsAdded())
        {
            RemoveFriendFromInvitingList(friend);
        }

        UpdateChoosendFriendsNumberText();
        BlockUnblickFriendsAdding();
    }

    protected void AddFriendToInvitingList(Friend friend)
    {
        MarkFriendAsInvitedAndAddToList(friend);
        // The start check reads friendsListReady, which the mark step has just set, not the count,
        // which rises only afterwards.
        CheckStartButton();
        chosenFriendsNumber++;
    }

    protected void RemoveFriendFromInvitingList(Friend friend)
    {
        UnmarkFriendAsInvitedAndRemoveFromList(friend);
        chosenFriendsNumber--;
        // The count includes the local player, so removing the only invited friend takes it from 2
        // to 1 and disables the start button. Going from 3 to 2 leaves the button as it is.
        DisableGameStartingIfNeeded();        
    }

    protected void MarkFriendAsInvitedAndAddToList(Friend friend)
    {
        invitedFriends.Add(friend.GetId());
        friend.SetAdded(true);
        friend.addButton.SetActive(false);
        friend.addedButton.SetActive(true);
        friendsListReady = true;
    }

    protected void UnmarkFriendAsInvitedAndRemoveFromList(Friend friend)
    {
        // List.Remove drops only the first matching id.
        invitedFriends.Remove(friend.GetId());
        friend.SetAdded(false);
        friend.addedButton.SetActive(false);
        friend.addButton.SetActive(true);
    }

    protected void DisableGameStartingIfNeeded()
    {
        if (chosenFriendsNumber < 2)
        {
            DisableStartButtonAndSetFriendsListAsUnready();
        }
    }

    protected void DisableStartButtonAndSetFriendsListAsUnready()
    {
        friendsListReady = false;
        startButton.GetComponent<Button>().interactable = false;
    }

    protected void UpdateChoosendFriendsNumberText()
    {
        // For example, three invited friends give "4 / 6".
        chosenFriendsNumberText.text = chosenFriendsNumber.ToString() + " / 6";
    }

    protected void BlockUnblickFriendsAdding()
    {
        // At 6 (the local player plus five friends), every uninvited bar is greyed and further
        // adds are ignored. Below 6, those bars are restored.
        if (chosenFriendsNumber >= 6)
        {
            BlockAdding();
        }
        else if (chosenFriendsNumber < 6)
        {
            UnblockAdding();
        }
    }

    private void BlockAdding()
    {
        enabledAdding = false;
        // FindObjectsOfType searches the whole scene rather than only this list's children, so
        // every active Friend anywhere is recolored.
        List<Friend> friends = FindObjectsOfType<Friend>().ToList();

        foreach (Friend friend in friends)
        {
            if (!friend.IsAdded())
            {
                if (friend.colors == ColorScheme.BLUE) SetColorScheme(blueInactive, friend.gameObject);
                if (friend.colors == ColorScheme.WHITE) SetColorScheme(whiteInactive, friend.gameObject);
            }
        }
    }

    private void UnblockAdding()
    {
        enabledAdding = true;
        List<Friend> friends = FindObjectsOfType<Friend>().ToList();

        foreach (Friend friend in friends)
        {
            if (!friend.IsAdded())
            {
                if (friend.colors == ColorScheme.BLUE) SetColorScheme(blueActive, friend.gameObject);
                if (friend.colors == ColorScheme.WHITE) SetColorScheme(whiteActive, friend.gameObject);
            }
        }
    }

    /// <summary>
    /// Relies on the bar prefab layout: the root Image is the background, the first Text is the
    /// name, and the second Button (index 1) holds the add button's Image.
    /// </summary>
    private void SetColorScheme(Color[] colors, GameObject obj)
    {
        obj.GetComponent<Image>().color = colors[0]; // BG
        obj.GetComponentsInChildren<Text>()[0].color = colors[1]; // Name
        obj.GetComponentsInChildren<Button>()[1].gameObject.GetComponent<Image>().color = colors[2]; // +
    }

    private void FillFriend(Friend friend, FacebookUser info, GameObject bar)
    {
        friend.SetName(info.userName);
        friend.SetId(info.userId);
        friend.SetAvatar(info.userPhoto);
        friend.SetAdded(false);
        // Button index 0 is the bar itself, so indexes 1 and 2 are the add and added buttons. The
        // added button starts hidden.
        friend.addButton = bar.GetComponentsInChildren<Button>()[1].gameObject;
        friend.addedButton = bar.GetComponentsInChildren<Button>()[2].gameObject;
        friend.addedButton.SetActive(false);
    }

    public List<string> GetInvitedFriends()
    {
        // Returns the live list, so later invites or a reset change what the caller holds.
        return invitedFriends;
    }

    public void ResetInvitedFriendsList()
    {
        // Returns every Friend in the scene to the uninvited, active-colored state. It then sets
        // the count back to 1 with the label "1 / 6", disables the start button and empties the
        // invited ids.
        List<Friend> friends = FindObjectsOfType<Friend>().ToList();

        foreach (Friend friend in friends)
        {
            friend.addButton.SetActive(true);
            friend.addedButton.SetActive(false);
            friend.SetAdded(false);
            if (friend.colors == ColorScheme.BLUE) SetColorScheme(blueActive, friend.gameObject);
            if (friend.colors == ColorScheme.WHITE) SetColorScheme(whiteActive, friend.gameObject);
        }

        chosenFriendsNumber = 1;
        chosenFriendsNumberText.text = chosenFriendsNumber.ToString() + " / 6";
        DisableStartButtonAndSetFriendsListAsUnready();
        invitedFriends.Clear();
    }

    public void CheckStartButton()
    {
        // This method only ever enables the button. If either condition fails, the button is left
        // as it is.
        if (IsFriendsListReady() && hillsController.AreHillsReady())
        {
            startButton.interactable = true;
        }
    }

    public bool IsFriendsListReady()
    {
        return friendsListReady;
    }

    public void OnDestroy()
    {
        // Drops the event subscription so the controller no longer calls CreateFriendsListView on
        // this destroyed list.
        fbController.OnFriendsPhotosDownloaded -= CreateFriendsListView;
    }
}
