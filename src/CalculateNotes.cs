using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scores one jump: raw points from quality, stability and landing are scaled per judge, and the
/// highest and lowest of the five notes are dropped from the total.
/// </summary>
public class CalculateNotes : MonoBehaviour
{
    private List<float> judgesFactor = new List<float>();
    private List<float> judgesPoints = new List<float>();
    private List<Sprite> judgesFlags = new List<Sprite>();
    private Sprite[] flagsToChoose = new Sprite[5];

    private float jumpQuality;
    private float flightStability;
    private LandType landType;
    private float points;

    private float bestPoints = Single.MinValue;
    private float worstPoints = Single.MaxValue;
    private bool showedBestPoints = false;
    private bool showedWorstPoints = false;

    private float finalPoints = 0f;

    private readonly int judgesNumber = 5;

    public void showNotesTest()
    {
        calculateNotes(0.7f, 25f, LandType.Telemark);
        showNotes();
    }

    private void Awake()
    {
        // Each flag is removed after it is drawn, so no two judges share a flag; the Flags folder
        // must hold at least five sprites or Random.Range hits an empty list.
        judgesFlags.AddRange(Resources.LoadAll<Sprite>("Flags"));

        for (int i = 0; i < 5; ++i)
        {
            int random = UnityEngine.Random.Range(0, judgesFlags.Count);
            flagsToChoose[i] = judgesFlags[random];
            judgesFlags.RemoveAt(random);
        }
    }

    /// <summary>
    /// Wczytuje dane o sędziach z zasobów.
    /// </summary>
    private void loadJudgesData()
    {
        INIParser iniParser = new INIParser();
        TextAsset textAsset = Resources.Load("Judges") as TextAsset;

        iniParser.Open(textAsset);

        for (int i = 0; i < judgesNumber; ++i)
        {
            float min = float.Parse(iniParser.ReadValue("judge" + i, "min", "0.0"), CultureInfo.InvariantCulture);
            float max = float.Parse(iniParser.ReadValue("judge" + i, "max", "0.0"), CultureInfo.InvariantCulture);

            // Each judge gets a fresh random factor per jump, drawn between its min and max; a
            // missing key yields 0.0, which makes that judge's note always 0.
            float factor = UnityEngine.Random.Range(min, max);
            judgesFactor.Add(factor);
        }

        iniParser.Close();
    }

    /// <summary>
    /// Reset wartosci parametrow.
    /// </summary>
    private void clearData()
    {
        points = 0;

        //notki sedziow
        //reset wartosci
        judgesPoints.Clear();
        // The factors have to be cleared here, because loadJudgesData appends and generateNotes
        // reads only the first five entries.
        judgesFactor.Clear();

        bestPoints = Single.MinValue;
        worstPoints = Single.MaxValue;

        showedBestPoints = false;
        showedWorstPoints = false;

        finalPoints = 0f;
    }

    /// <summary>
    /// Oblicza noty od sędziów za skoków.
    /// </summary>
    /// <param name="jumpQuality"> Flat obliczony w jumpQuality.cs </param>
    /// <param name="flightStability"> Kąt z jakim skoczek wraca na środek narty </param>
    /// <param name="landType"> Czy lądowanie jest : telemarkiem, lądowaniem na nartach/ stójką,<br/>
    /// lądowanie słabe, czy skoczek przewraca się na plecy </param>
    public float calculateNotes(float jumpQuality, float flightStability, LandType landType)
    {
        //skok skoczka
        this.jumpQuality = jumpQuality;
        //skos skoczka 
        this.flightStability = flightStability;
        //rodzaj ladowania
        this.landType = landType;

        // The arguments are stored before the reset, and clearData does not touch them, so the
        // three calculate steps still see this jump's inputs.
        clearData();

        //wczytaj dane o sędziach 
        loadJudgesData();

        // obliczenie notki

        //dzięki flat doliczane punkty do 7p.
        calculateJumpQuality();

        //przelicz stabilność, max 5p.
        calculateFlightStability();

        //dolicz przyznawane punkty za ladowanie.
        calculateLandType();

        //generuj notki sedziow na podstawie wyliczonych wartosci jumpQuality, 
        //flightStability i landType.
        generateNotes();

        return finalPoints;
    }

    /// <summary>
    /// Dzięki flat doliczane punkty, max 7 p.
    /// </summary>
    private void calculateJumpQuality()
    {
        if (jumpQuality <= 0.5f)
        {
            jumpQuality = 0.5f;
        }

        if (jumpQuality >= 1f)
        {
            jumpQuality = 1f;
        }

        // Quality is clamped to 0.5..1 and mapped to 0..7 points; for example 0.7 gives (0.2 /
        // 0.5) * 7 = 2.8.
        points += normalization(0.5f, 1f, 0f, 7f, jumpQuality);
    }

    /// <summary>
    /// Przelicza stabilność, max 5p.
    /// float flightStability nie powinien przekraczać 50.
    /// </summary>
    private void calculateFlightStability()
    {
        if (flightStability <= 0f)
        {
            flightStability = 0f;
        }

        if (flightStability >= 50f)
        {
            flightStability = 50f;
        }

        // Inverted so a smaller angle scores more: 25 becomes 25, which gives 2.5 of the 5 points,
        // and 0 gives the full 5.
        flightStability = 50f - flightStability;
        points += normalization(0f, 50f, 0f, 5f, flightStability);
    }

    /// <summary>
    /// Obliczanie punktów skoczkowi za rodzaj lądowania.
    /// </summary>
    private void calculateLandType()
    {
        // A telemark adds 8, so the raw sum is at most 7 + 5 + 8 = 20 before the judge factor; a
        // fall adds nothing.
        switch (landType)
        {
            case LandType.Telemark:
                points += 8f;
                break;
            case LandType.TelemarkWeak:
                points += 6f;
                break;
            case LandType.Landfall:
                points += 4f;
                break;
            case LandType.LandfallWeak:
                points += 2f;
                break;
            case LandType.FallDown:
                points = points;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Mnozy wyliczone wartosci jumpQuality, flightStability i landType dla kazdego
    /// sedziego i zaokragla do polowek. Noty nie moga przekroczyc 20p i spasc ponizej 0p.
    /// </summary>
    private void generateNotes()
    {
        for (int i = 0; i < judgesNumber; i++)
        {
            float judgePoint = points * judgesFactor[i];
            // Rounds to the nearest half point, with .25 and .75 going away from zero; for example
            // 13.3 becomes 13.5 and 13.2 becomes 13.0.
            judgePoint = (float)Math.Round(judgePoint * 2, MidpointRounding.AwayFromZero) / 2;
            
            if (judgePoint <= 0)
            {
                judgePoint = 0f;
            }

            if (judgePoint >= 20f)
            {
                judgePoint = 20f;
            }

            judgesPoints.Add(judgePoint);
        }

        // The shuffle must come before the notes are shown so that position i no longer matches
        // judge factor i, while each flag stays fixed to its slot.
        shufflePoints();
        findBestWorstPoints();
        calculateFinalPoints();
    }

    /// <summary>
    /// Wylicza final final points
    /// </summary>
    private void calculateFinalPoints()
    {
        for (int i = 0; i < judgesNumber; i++)
        {
            // The flags make sure only one copy of the max and one copy of the min are skipped
            // when there are ties; if all five notes are equal, three are still summed.
            if (!showedBestPoints && judgesPoints[i] == bestPoints)
            {
                showedBestPoints = true;
                continue;
            }
            else if (!showedWorstPoints && judgesPoints[i] == worstPoints)
            {
                showedWorstPoints = true;
                continue;
            }

            finalPoints += judgesPoints[i];
        }

        showedBestPoints = false;
        showedWorstPoints = false;
    }

    /// <summary>
    /// Znajduje najwyższą nota i najniższa nota wsrod sedziow.
    /// </summary>
    private void findBestWorstPoints()
    {
        for (int i = 0; i < judgesNumber; i++)
        {
            if (judgesPoints[i] > bestPoints)
            {
                bestPoints = judgesPoints[i];
            }

            if (judgesPoints[i] < worstPoints)
            {
                worstPoints = judgesPoints[i];
            }
        }
    }

    /// <summary>
    /// Ta metoda pokazuje wartosci judgesPoints w
    /// UI (tekst -> judgesPoints). Najwyzsza notka (max) i najmnijsza (min)
    /// sa podswietlane na kolor niebieski. Wyswietlane sa tylko punkty.
    /// </summary>
    public void showNotes()
    {
        GameObject[] ui_judgesPoints = GameObject.FindGameObjectsWithTag("Note");

        showedBestPoints = false;
        showedWorstPoints = false;

        for (int i = 0; i < ui_judgesPoints.Length; i++)
        {
            GameObject note = ui_judgesPoints[i];
            note.name = "UI_Note" + i;

            // This assumes the number of objects tagged Note is at most five, because judgesPoints
            // and flagsToChoose are indexed by the UI order.
            note.GetComponentInChildren<Text>().text = judgesPoints[i].ToString();
            note.GetComponentInChildren<Text>().color = new Color(1.0f, 1.0f, 1.0f);
            note.transform.Find("Image_flag").GetComponent<Image>().sprite = flagsToChoose[i];

            // The tie rule is the same as in calculateFinalPoints, so the same number of notes
            // gets highlighted as was dropped, though not always the same positions.
            if (!showedBestPoints && judgesPoints[i] == bestPoints)
            {
                showedBestPoints = true;
                note.GetComponentInChildren<Text>().color = new Color(0.1098039f, 0.2980392f, 0.6235294f);
                continue;
            }
            else if (!showedWorstPoints && judgesPoints[i] == worstPoints)
            {
                showedWorstPoints = true;
                note.GetComponentInChildren<Text>().color = new Color(0.1098039f, 0.2980392f, 0.6235294f);
                continue;
            }
        }
    }

    /// <summary>
    /// Normalizuje wartosci z min-max do nowego przedzialu.
    /// </summary>
    /// <param name="min"> Wartosc minimalna </param>
    /// <param name="max"> Wartosc maksymalna </param>
    /// <param name="new_min"> Nowa wartosc minimalna </param>
    /// <param name="new_max"> Nowa wartosc maksymalna </param>
    /// <param name="value"> value do przeskalowania </param>
    /// <returns> WArtosc przeskalowana z [min, max] do [new_min, new_max] </returns>
    private float normalization(float min, float max, float new_min, float new_max, float value)
    {
        // Linear remap; max must differ from min, otherwise this divides by zero.
        return (value - min) / (max - min) * (new_max - new_min) + new_min;
    }

    /// <summary>
    /// Losuje kolejnosc przydzielonej punktacji przez sędziow dla skoczka.
    /// </summary>
    private void shufflePoints()
    {
        // Fisher-Yates: the swap partner is drawn from it..count-1, and the final element needs no
        // swap.
        int count = judgesPoints.Count;
        for (int it = 0; it < count - 1; it++)
        {
            int n = UnityEngine.Random.Range(it, count);

            float temp = judgesPoints[it];
            judgesPoints[it] = judgesPoints[n];
            judgesPoints[n] = temp;
        }
    }
}
