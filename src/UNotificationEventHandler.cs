/// <summary>
/// A C# observer of UNotificationCenter: called with the notification's name and its parameters.
/// </summary>
public delegate void UNotificationEventHandler(string msg, params object[] param);
