/*
 * Holds the Wwise event names the Minato code plays and the two bank names to load. MinatoSounds
 * keeps the names as public static strings, which can be reassigned at run time, while MinatoSfx
 * keeps the form's event names as constants.
 */
namespace MinatoMod.Survivors.Minato
{
    // Sound event names of the Minato_Sfx bank, and the banks the sound bank loaders load.
    public static class MinatoSounds
    {
        /// <summary>
        /// An event name below plays only if the bank that holds it is loaded, so both banks are
        /// listed.
        /// </summary>
        public static readonly string[] soundbanks = { "Minato_Voices", "Minato_Sfx" };

        public static string blinkIn = "Play_Minato_BlinkIn";
        public static string blinkOut = "Play_Minato_BlinkOut";
        public static string kunaiSwing = "Play_Minato_KunaiSwing";
        public static string kunaiHardSwing = "Play_Minato_KunaiHardSwing";
        public static string kunaiThrow = "Play_Minato_KunaiThrow";
        public static string kunaiHit = "Play_Minato_KunaiHit";
        public static string kunaiStick = "Play_Minato_KunaiStick";
        public static string rasenganForm = "Play_Minato_RasenganForm";
        public static string rasenganDash = "Play_Minato_RasenganDash";
        public static string rasenganBlast = "Play_Minato_RasenganBlast";
        public static string senkoCut = "Play_Minato_SenkoCut";
        public static string senkoHit = "Play_Minato_SenkoHit";
    }

    // Event names of the form's sounds in the Minato_Sfx bank.
    public static class MinatoSfx
    {
        /// <summary>
        /// These are const, so the strings cannot be changed while the game runs.
        /// </summary>
        public const string KcmGather = "Play_Minato_KcmGather";
        public const string KcmBurst = "Play_Minato_KcmBurst";
        public const string KcmEnd = "Play_Minato_KcmEnd";
        public const string KcmArms = "Play_Minato_KcmArms";
        public const string CloneRasengan = "Play_Minato_CloneRasengan";
    }
}
