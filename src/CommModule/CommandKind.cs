namespace Dchecker.CommModule
{
    /// <summary>
    /// SamplingCommand.CommandKind values whose replies may continue into a next command:
    /// kind 1 (A navigation) and kind 3 (C, per unit address).
    /// </summary>
    public static class CommandKind
    {
        public const int TypeA = 1;
        public const int TypeC = 3;
    }
}
