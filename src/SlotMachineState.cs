namespace Fruitizer.Reels
{
    /// <summary>
    /// The states a game runs through, from Ready back to Ready.
    /// </summary>
    public enum SlotMachineState
    {
        Ready,
        Starting,
        Spinning,
        Finished,
        Animation
    }
}
