/*
 * Drives one upgrade bar bound by reflection to an int field of JumperData whose name is given in
 * fieldName. Start finds the bar's right and middle child parts and reads up to ten prices from an
 * INI section. It then puts a buy button in the right part and spawns one point object per current
 * level in the middle part. Buying spends unused points on skill bars or money on equipment bars,
 * and raises the field by one. It then animates the new point, saves preferences and refreshes the
 * money and points display. When funds fall short it opens a purchase panel. Disabling the bar
 * clears its points and enabling it draws them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using UnityEngine.Events;
using System;

public class InfoAboutBarData : MonoBehaviour
{
    /// <summary>
    /// Pole wykorzystywane do znalezienia w klasie JumperData pola okreslonego nazwa.
    /// </summary>
    public string fieldName = string.Empty;

    /// <summary>
    /// Czas pomiedzy animacja kolejnych punktow.
    /// </summary>
    public float timeBetweenIntervalsInSeconds = 1f;

    public BarType barType;

    public string fileName = string.Empty;

    /// <summary>
    /// sekscja o ktora pytamy plik .ini - dzieki temu wiemy dla jakiej umiejetnosci chcemy 
    /// czytac
    /// </summary>
    public string sectionToRead = string.Empty;

    /// <summary>
    /// Odleglosc miedzy ostatnim punktem dla umiejetnosci a poczatkiem bariki nastepnej umiejetnosci
    /// </summary>
    public float firstSkillOffest = 5f;
    /// <summary>
    /// Horizontal spacing of points. Point n is placed at x = 22 + 66n, so Point2 sits at 154.
    /// </summary>
    private float offsetBetweenSkills = 66f;

    /// <summary>
    /// tekst wyswietlany na obiekcie
    /// </summary>
    private Text textComponent;

    /// <summary>
    /// Dane jumpera.
    /// </summary>
    private JumperData jumperData;

    /// <summary>
    /// Pole wskazujace na pole na ktorym trzeba operowac.
    /// </summary>
    private FieldInfo field;
    private UserPreferences userPreferences;

    private GameObject button;
    private GameObject right;
    private GameObject middle;

    /// <summary>
    /// Indexed by the current level: prices[level] is the cost of the next level. A level equal to
    /// or above Count means the bar is full.
    /// </summary>
    private List<int> prices = new List<int>();
    private MoneyAndPointsUpdater moneyAndPointsUpdater;

    /// <summary>
    /// Typ paska - umiejetnosci, sprzetu.
    /// </summary>
    public enum BarType
    {
        SKILL,
        EQUIPMENT,
    }


    /// <summary>
    /// Zaladuj dane - ini parser - nowy punkt powinien zostac zdobyty ile trzeba funkcja
    /// create points
    /// </summary>
    protected void Start()
    {
        userPreferences = FindObjectOfType<UserPreferences>();
        jumperData = userPreferences.playerData.jumperData;

        // Every read of this field casts its value to int, so fieldName must name an int field of
        // JumperData.
        field = jumperData.GetType().GetField(fieldName);

        string barPrefabName = this.gameObject.name;
        string rightPostfix = "_RightPart";                                                 //znajdz prawa strone 
        string middlePostfix = "_MiddlePart";
        // The children must be named after this GameObject plus the suffix, e.g. a bar named Speed
        // needs Speed_RightPart and Speed_MiddlePart.
        this.right = this.gameObject.transform.Find(barPrefabName + rightPostfix).gameObject;
        this.middle = this.gameObject.transform.Find(barPrefabName + middlePostfix).gameObject;

        moneyAndPointsUpdater = FindObjectOfType<MoneyAndPointsUpdater>();

        // Prices must be loaded before createButton, because setButtonState reads them to label
        // the button or hide it.
        this.loadData();
        this.createButton();            //cena, aktualny stan
        // The first drawing waits 0.3 s and runs in non-upgrade mode, so every point up to the
        // current level is created.
        StartCoroutine(this.CreatePoints(false, 0.3f));     //start bez animacji
    }


    /// <summary>
    /// Tworzy przycisk analizujac typ paska.
    /// </summary>
    private void createButton()
    {
        this.button = null;
        if (this.barType == BarType.SKILL)
        {
            this.button = (GameObject)Instantiate(Resources.Load("UI/UI_Bar_Skill_Button"), this.right.transform);
        }
        if (this.barType == BarType.EQUIPMENT)
        {
            this.button = (GameObject)Instantiate(Resources.Load("UI/UI_Bar_Equipment_Button"), this.right.transform);     /// kupowanie sprzetu    
        }
        this.button.name = "Button";
        // The listener sits on the first Button found under the instantiated prefab.
        this.button.GetComponentInChildren<Button>().onClick.AddListener(delegate { this.onBuy(); });
        this.setButtonState();
    }

    private void setButtonState()
    {
        // Shows the next level's price, or hides the button once the bar is full. With 10 prices
        // and level 10, the button is hidden.
        if ((int)this.field.GetValue(jumperData) < prices.Count)
        {                                                                                
            this.button.GetComponentInChildren<Text>().text = prices[(int)this.field.GetValue(jumperData)].ToString();
        }
        else
        {
            this.button.SetActive(false);
        }
    }

    private IEnumerator CreatePoints(bool upgradeSkill, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        // The level is read after the delay, so it already includes a purchase made just before
        // this coroutine started.
        int currentLevel = (int)this.field.GetValue(this.jumperData);
        int startCounter = 0;

        // In upgrade mode only the newest point is drawn. At level 3 after a purchase, only Point2
        // is created, because the earlier points already exist.
        if (upgradeSkill)
        {
            // wlacz animacje tylko dla ostatniego punktu (nowego)
            startCounter = currentLevel - 1;
        }

        for (int point = startCounter; point < currentLevel; point++)
        {
            GameObject o = null;
            if (this.barType == BarType.SKILL)
            {
                // Before each point it waits a sixth of the prefab's animationTime, so the points
                // appear one after another.
                yield return new WaitForSeconds((Resources.Load("UI/UI_Bar_Point_Skill") as GameObject).GetComponent<UIBarPoint>().animationTime / 6f);
                o = (GameObject)Instantiate(Resources.Load("UI/UI_Bar_Point_Skill"), this.middle.transform);
            }
            else if (this.barType == BarType.EQUIPMENT)
            {
                yield return new WaitForSeconds((Resources.Load("UI/UI_Bar_Point_Equipment") as GameObject).GetComponent<UIBarPoint>().animationTime / 6f);
                o = (GameObject)Instantiate(Resources.Load("UI/UI_Bar_Point_Equipment"), this.middle.transform);
            }
            o.name = "Point" + point.ToString();

            RectTransform rectTranform = o.GetComponent<RectTransform>();

            // poprawa pozycji
            rectTranform.anchoredPosition = new Vector2(
                22f + this.offsetBetweenSkills * point,
                0.0f);

            // The sound is skipped while it is still playing. Otherwise the pitch rises by 0.05
            // per point index, so point 4 plays at 1.2.
            if (!AudioController.instance.IsPlaying("snd_blob"))
            {

                GameObject audioGameObject = AudioController.instance.Play("snd_blob");
                if (audioGameObject != null)
                    audioGameObject.GetOrAddComponent<AudioSource>().pitch =
                        
                        1.0f + 0.05f * point; // tu sie modyfikuje dzwiek bez wzg na czy to skil czy equipment
            }
        }
    }

    private void loadData()
    {
        INIParser ini = new INIParser();
        TextAsset textAsset = Resources.Load(fileName) as TextAsset;
        ini.Open(textAsset);
        int counter = 0;

        // Reads price0, price1, and so on, stopping at the first missing key or after ten prices.
        // A missing section leaves the list empty, which hides the button. A value that is not
        // numeric makes int.Parse throw.
        while (ini.IsSectionExists(sectionToRead))
        {
            string key = "price" + counter.ToString();
            if (ini.IsKeyExists(sectionToRead, key))        //jak nie ma wychodzisz(break) 
            {
                int price = int.Parse(ini.ReadValue(sectionToRead, key, "-1"));
                this.prices.Add(price);           //dodaj cene
                counter++;              //wybierz kolejny element do dodania
            }
            else
            {
                break;
            }

            if (counter >= 10)
            {
                break;
            }
        }

        ini.Close();

    }

    public void onBuy()
    {
        // Does nothing once the bar is full, so prices is never indexed past its end.
        if ((int)this.field.GetValue(this.jumperData) < this.prices.Count)
        {
            if (this.barType == BarType.SKILL)
            {
                // The label is refreshed before funds are checked. A failed check still leaves the
                // button showing the correct price.
                this.setButtonState();
                if (jumperData.unusedPoints >= this.prices[(int)this.field.GetValue(jumperData)])
                {
                    this.buyPoint();        //kup punkt
                }
                else
                {
                    this.goToShop();         //idz na zakupy
                }
            }
            if (this.barType == BarType.EQUIPMENT)
            {
                this.setButtonState();
                // The price is widened to long to compare it with the player's money.
                if (this.userPreferences.playerData.money >= (long)this.prices[(int)this.field.GetValue(this.jumperData)])
                {
                    this.buyPoint();    //kup
                }
                else
                {
                    this.goToShop();        //no money - go to shop
                }
            }
        }
    }

    /// <summary>
    /// Expects onBuy to have checked that a next level exists and that the player can pay for it.
    /// </summary>
    void buyPoint()
    {
        if (barType == BarType.SKILL)
        {
            int jumperSkillLevel = (int)this.field.GetValue(this.jumperData);
            int price = this.prices[jumperSkillLevel];
            jumperData.unusedPoints -= price;
            this.field.SetValue(this.jumperData, jumperSkillLevel + 1);       //zwieksz skilla o 1
            FindObjectOfType<AudioController>().Play("add_points");           // audio play on point buy
            AnalyticsController.PlayerDevelopementEvents(AnalyticsController.PlayerDevelopementEvent.SkillBought);
        }
        else if (barType == BarType.EQUIPMENT)
        {
            int jumperSkillLevel = (int)this.field.GetValue(this.jumperData);
            int price = this.prices[jumperSkillLevel];
            this.userPreferences.playerData.money -= price;
            this.field.SetValue(this.jumperData, jumperSkillLevel + 1);
            FindObjectOfType<AudioController>().Play("money_spend");    // audio play on money spend
            AnalyticsController.PlayerDevelopementEvents(AnalyticsController.PlayerDevelopementEvent.EquipmentBought);
        }

        // Order: animate the new point, update the button to the next price or hide it, persist
        // the purchase, then refresh the displayed totals.
        this.StartCoroutine(this.CreatePoints(true));
        this.setButtonState();

        this.userPreferences.Save();
        this.UpdateMoneyAndPoints();
    }

    void UpdateMoneyAndPoints()
    {
        // The updater may not have existed at Start, so it is looked up again. If none exists, the
        // refresh is skipped.
        if (moneyAndPointsUpdater == null)
            moneyAndPointsUpdater = FindObjectOfType<MoneyAndPointsUpdater>();

        if (moneyAndPointsUpdater != null)
        {
            moneyAndPointsUpdater.updateMoney();
            moneyAndPointsUpdater.updatePoints();
        }

    }

    void goToShop()
    {
        // Skill bars open the skill purchase panel and equipment bars open the coin panel.
        if (this.barType == BarType.SKILL)
        {
            print("BRAK UMIEJETNOSCI -> SKLEP");
            IAPPanelController.CrateIAPPanel(IAPPanel.SKILL);
        }
        else if (this.barType == BarType.EQUIPMENT)
        {
            print("BRAK KASY -> SKLEP");
            IAPPanelController.CrateIAPPanel(IAPPanel.COIN);
        }
    }

    /// <summary>
    /// Redraws the points when the bar is shown again.
    /// </summary>
    void OnEnable()
    {
        // field is null until Start runs. Unity calls OnEnable before Start on first activation,
        // so that first drawing is left to Start.
        if (this.field != null)
        {
            StartCoroutine(this.CreatePoints(false));
        }
    }

    void OnDisable()                //for each skill destroy all points
    {
        
        // Clearing the points here keeps the redraw in OnEnable from creating duplicates.
        foreach (Transform child in middle.transform)
        {
            Destroy(child.gameObject);
        }
    }

}
