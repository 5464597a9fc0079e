namespace StandIns
{
    public static class LogIntakeStandIn
    {
        public static void Start(int port, string dataDir) { }
    }
}
