/// <summary>
/// Scene ids as the screens name them (see SceneController.SceneType): 0 boot, 1 home, 2 run.
/// </summary>
public static class SceneType
{
    public const int UI = 1;
}

public static class ENUM_SCENE_TYPE
{
    public const int GAME = 2;
}

public static class SceneName
{
    public const int GameScene = 1;
}
