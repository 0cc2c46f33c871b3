using UnityEngine;

/// <summary>
/// 更新进度的视图: shows the messages AppMediator passes on (nothing sends them here).
/// </summary>
public class AppView : MonoBehaviour {
    private string message;

    public void UpdateMessage(string data) {
        message = data;
        Debug.Log("AppView: " + message);
    }
}
