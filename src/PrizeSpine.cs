/*
 * Drives the Spine animation and outfit of one podium character. Start chooses a
 * celebrate-then-idle sequence based on delay, and setAttachments dresses the skeleton with a
 * player's skis, suit and helmet. Every animation goes to track 0, so each SetAnimation call
 * replaces the one before it.
 */
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class PrizeSpine : MonoBehaviour {
  Globals globals;
  List<PlayerScore> players;
  SkeletonAnimation skeletonAnimation;
  SpineAttachmentController attachmentController;
  const int animationTrack = 0;
  [SpineAnimation]
  public string idle;
  [SpineAnimation]
  public string hurray;
  public float delay;
  void Start() {
    skeletonAnimation = GetComponent<SkeletonAnimation>();
    // These coroutines are started by name, so the strings must match the method names exactly.
    if (delay != 0) StartCoroutine("DelayedHurray");
    else StartCoroutine("IdleAfterHurray");
  }
  public void PlayAnimation(string animationName, bool loop = false) {
    var state = skeletonAnimation.state;
    state.SetAnimation(animationTrack, animationName, loop);
  }
  /// <summary>
  /// Plays hurray once, waits for its length, then loops idle; with an empty hurray it goes
  /// straight to the idle loop.
  /// </summary>
  IEnumerator IdleAfterHurray() {
    if (hurray != string.Empty) {
      var state = skeletonAnimation.state;
      TrackEntry animation = state.SetAnimation(animationTrack, hurray, false);
      yield return new WaitForSeconds(state.GetCurrent(animationTrack).Animation.Duration);
    }
    skeletonAnimation.state.SetAnimation(animationTrack, idle, true);
  }
  /// <summary>
  /// Plays idle once, waits delay seconds, plays hurray once and waits for its length, then loops
  /// idle. With an empty hurray it only waits half the idle length before looping.
  /// </summary>
  IEnumerator DelayedHurray() {
    var state = skeletonAnimation.state;
    TrackEntry animation = state.SetAnimation(animationTrack, idle, false);
    if (hurray != string.Empty) {
      yield return new WaitForSeconds(delay);
      skeletonAnimation.state.SetAnimation(animationTrack, hurray, false);
      yield return new WaitForSeconds(state.GetCurrent(animationTrack).Animation.Duration);
    } else {
      yield return new WaitForSeconds(state.GetCurrent(animationTrack).Animation.Duration / 2);
    }
    skeletonAnimation.state.SetAnimation(animationTrack, idle, true);
  }

  public void setAttachments(PlayerScore player) {
    attachmentController = GetComponent<SpineAttachmentController>();
    attachmentController.SetAttachment(player.skisID, SkinParts.FOOT);
    attachmentController.SetAttachment(player.suitID, SkinParts.TORSO);
    attachmentController.SetHelmet(player.helmetID, player.gender);
  }
}
