/*
 * Each frame, enables the button only while XRHandler.IsRewardedVideoAvailable returns true.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardedVideoButton : MonoBehaviour
{
    [SerializeField] private Button button;

    private void Update()
    {
        button.interactable = XRHandler.IsRewardedVideoAvailable();
    }
}
