namespace ETModel
{
    /// <summary>
    /// String constants for scene kinds. Each string equals its field name, so comparing by value
    /// and by name agree.
    /// </summary>
    public static class SceneType
    {
        public const string Share = "Share";
        public const string Game = "Game";
        public const string Login = "Login";
        public const string Lobby = "Lobby";
        public const string Map = "Map";
        public const string Launcher = "Launcher";
        public const string Robot = "Robot";
        public const string RobotClient = "RobotClient";
        public const string Realm = "Realm";
    }
}
