/*
 * Places the podium over the background sprite BG_Podium and shows dressed characters for the
 * ranked players. Start makes the main camera orthographic, scales the podium to the screen ratio
 * and offsets it from the background's position; UpdatePosition applies the same offset later.
 * chooseAttachments fills the character slots by finishing place.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;

public class PrizesController : MonoBehaviour {
  Camera main;
  Vector3 target;
  SpriteRenderer bgRenderer;
  List<PrizeSpine> spines;
  void Start() {
    main = Camera.main;
    main.orthographic = true;
    SpriteRenderer podiumRenderer = GetComponent<SpriteRenderer>();
    bgRenderer = GameObject.Find("BG_Podium").GetComponent<SpriteRenderer>();
    // The factor is 1 when width / height is 16/9 (0.5625 * 1920 / 1080); a 1080 by 1920 screen
    // gives about 0.316.
    transform.localScale *= 0.5625f * Screen.width / Screen.height;
    transform.position = bgRenderer.transform.position - bgRenderer.bounds.extents;
    // The downward shift grows with screen height: a height of 1080 pixels lowers the podium by
    // 0.108 units.
    target = new Vector3(podiumRenderer.bounds.extents.x, podiumRenderer.bounds.extents.y - Screen.height * 0.0001f, 0);
    transform.position += target;
    transform.position = new Vector3(transform.position.x, transform.position.y, 0);
  }

  /// <summary>
  /// Starts from a zero-size box at this object's position, so that point always lies inside the
  /// result; the returned center is relative to this object.
  /// </summary>
  Bounds CaluclateBoundsPodium() {
    Bounds placeBounds = transform.FindDeepChild("1stPlace").GetComponent<SpriteRenderer>().bounds;
    Bounds place2Bounds = transform.FindDeepChild("2ndPlace").GetComponent<SpriteRenderer>().bounds;
    Bounds place3Bounds = transform.FindDeepChild("3rdPlace").GetComponent<SpriteRenderer>().bounds;
    Bounds bounds = new Bounds(transform.position, Vector3.zero);
    bounds.Encapsulate(placeBounds);
    bounds.Encapsulate(place2Bounds);
    bounds.Encapsulate(place3Bounds);
    Vector3 center = bounds.center - transform.position;
    bounds.center = center;
    return bounds;
  }
  public void UpdatePosition() {
    // A Lerp factor of 1 returns the end value, so the podium jumps straight to the offset stored
    // in Start; Start must run first.
    transform.position = Vector3.Lerp(transform.position, bgRenderer.transform.position - bgRenderer.bounds.extents + target, 1);
    transform.position = new Vector3(transform.position.x, transform.position.y, 0);
  }

  public void chooseAttachments(List<PlayerScore> players) {

    bool first_1 = false;
    bool first_2 = false;
    bool second_1 = false;
    bool second_2 = false;
    bool third_1 = false;
    bool third_2 = false;
    Debug.Log("podium count" + players.Count);
    // GetComponentsInChildren with no arguments skips inactive objects, so the slot indices assume
    // at least seven characters are active when this runs.
    spines = GetComponentsInChildren<PrizeSpine>().ToList<PrizeSpine>();
    foreach (PrizeSpine b in spines) {
      b.gameObject.SetActive(false);
    }
    // Places 1 to 3 each have two slots (0-1, 2-3, 4-5), filled in list order, and a third player
    // with the same place is skipped. Every player below third writes over slot 6. Example: places
    // 1, 1, 2, 4, 5 show slots 0, 1, 2 and 6, with the place-5 player in slot 6.
    for (int i = 0; i < players.Count; i++) {
      if (players[i].position == 1) {
        if (!first_1) {
          spines[0].gameObject.SetActive(true);
          spines[0].setAttachments(players[i]);
          first_1 = true;
        } else if (!first_2) {
          spines[1].gameObject.SetActive(true);
          spines[1].setAttachments(players[i]);
          first_2 = true;
        }
      }
      if (players[i].position == 2) {
        if (!second_1) {
          spines[2].gameObject.SetActive(true);
          spines[2].setAttachments(players[i]);
          second_1 = true;
        } else if (!second_2) {
          spines[3].gameObject.SetActive(true);
          spines[3].setAttachments(players[i]);
          second_2 = true;
        }
      }
      if (players[i].position == 3) {
        if (!third_1) {
          spines[4].gameObject.SetActive(true);
          spines[4].setAttachments(players[i]);
          third_1 = true;
        } else if (!third_2) {
          spines[5].gameObject.SetActive(true);
          spines[5].setAttachments(players[i]);
          third_2 = true;
        }
      }
      if (players[i].position > 3)
      {
        spines[6].gameObject.SetActive(true);
        spines[6].setAttachments(players[i]);
      }
    }
  }
}
