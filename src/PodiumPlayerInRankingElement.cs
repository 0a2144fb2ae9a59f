/*
 * Fills in a podium row, second or third place in a ranking list, the same way as a normal row.
 * Child widgets are found by name, the local-player flag picks the background, and the position,
 * name, score and rank icon follow. The name source depends on Facebook mode and on whether a
 * FacebookController exists. The head sprite is loaded from the helmet skin's shop image path for
 * the player's gender.
 */
using UnityEngine;

public class PodiumPlayerInRankingElement : MonoBehaviour
{
    [Header("Panel Sprites")]
    public Sprite otherPlayer;
    public Sprite localPlayer;

    private UnityEngine.UI.Image panelImage;
    private UnityEngine.UI.Text position;
    private UnityEngine.UI.Text nameText;
    private UnityEngine.UI.Text scoreText;
    private UnityEngine.UI.Image rankIcon;
    private UnityEngine.UI.Image headImage;

    private bool isLocalPlayer = false;

    private void DefineConnections()
    {
        panelImage = transform.FindDeepChild("PanelImage").GetComponent<UnityEngine.UI.Image>();
        position = transform.FindDeepChild("Position").GetComponent<UnityEngine.UI.Text>();
        nameText = transform.FindDeepChild("Name").GetComponent<UnityEngine.UI.Text>();
        scoreText = transform.FindDeepChild("Score").GetComponent<UnityEngine.UI.Text>();
        rankIcon = transform.FindDeepChild("RankIcon").GetComponent<UnityEngine.UI.Image>();
        headImage = transform.FindDeepChild("Head").GetComponent<UnityEngine.UI.Image>();
    }


    public void InitializePanel(int pos, NetworkRanksRankingPlayer player, bool fbMode)
    {
        DefineConnections();

        var fbController = FindObjectOfType<FacebookController>();
        var rankedController = FindObjectOfType<RankedDataController>();

        // The flag is assigned rather than only set to true, so it reflects this player on every
        // call.
        isLocalPlayer = player.name == FindObjectOfType<UserPreferences>().playerData.playerName;

        if (isLocalPlayer)
        {
            panelImage.sprite = localPlayer;
        }
        else
        {
            panelImage.sprite = otherPlayer;
        }

        position.text = pos.ToString();

        // In Facebook mode the local player shows the current Facebook user's name, and others are
        // looked up by facebook_id.
        if (fbMode && fbController != null)
        {
            if (isLocalPlayer)
            {
                nameText.text = fbController.GetCurrentUser().userName;
            }
            else
            {
                nameText.text = fbController.GetUserNameFromFacebookId(player.facebook_id);
            }
        }
        else
        {
            nameText.text = player.name;
        }

        scoreText.text = player.rank_score.ToString();

        rankIcon.sprite = rankedController.GetRankIcon(true, player.rank_score);
        rankIcon.SetNativeSize();

        var imagePath = string.Empty;

        // Gender 0 picks shopImageMale and any other value shopImageFemale; that path is then
        // loaded with Resources.Load.
        if (player.gender == 0)
        {
            imagePath = Singleton<SkinsManager>.instance.GetHelmetSkin(player.profile.head).shopImageMale;
        }
        else
        {
            imagePath = Singleton<SkinsManager>.instance.GetHelmetSkin(player.profile.head).shopImageFemale;
        }

        headImage.sprite = Resources.Load<Sprite>(imagePath);
    }
}
