namespace CR_ContinuousTesting.Profiling.Procession
{
    /// <summary>A sequence point visited within a call, with how often.</summary>
    public class Point
    {
        public Point(int id)
        {
            ID = id;
            Count = 1;
        }
        public int ID { get; private set; }
        public int Count { get; set; }
    }
}
