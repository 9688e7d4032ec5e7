/*
 * Names the sound bank and the sound event names for the survivor's voice lines, grouped by the
 * moment each group is named for, such as grunts, finishers, skill casts, Chakra Mode, hurt and
 * death.
 */
namespace MinatoMod.Survivors.Minato
{
    // Voice event names. Each is Play_Minato_<Line>_<n>.
    public static class MinatoVoiceLines
    {
        /// <summary>
        /// bank and resource differ only by the ".bnk" extension.
        /// </summary>
        public const string bank = "Minato_Voices";
        public const string resource = "Minato_Voices.bnk";

        /// <summary>
        /// Group sizes differ: Grunt has four names, Finisher three, KunaiThrow, Lobby and Hurt two
        /// each, and every other group one. Any index into a group must stay below its size.
        /// </summary>
        public static readonly string[] Grunt = { "Play_Minato_Grunt_0", "Play_Minato_Grunt_1", "Play_Minato_Grunt_2", "Play_Minato_Grunt_3" };
        public static readonly string[] Finisher = { "Play_Minato_Finisher_0", "Play_Minato_Finisher_1", "Play_Minato_Finisher_2" };
        public static readonly string[] Dive = { "Play_Minato_Dive_0" };
        public static readonly string[] KunaiThrow = { "Play_Minato_KunaiThrow_0", "Play_Minato_KunaiThrow_1" };
        public static readonly string[] Rasengan = { "Play_Minato_Rasengan_0" };
        public static readonly string[] RasenganMark = { "Play_Minato_RasenganMark_0" };
        public static readonly string[] Senko = { "Play_Minato_Senko_0" };
        public static readonly string[] Intro = { "Play_Minato_Intro_0" };
        public static readonly string[] Lobby = { "Play_Minato_Lobby_0", "Play_Minato_Lobby_1" };
        public static readonly string[] AwakenReady = { "Play_Minato_AwakenReady_0" };
        public static readonly string[] Awaken = { "Play_Minato_Awaken_0" };
        public static readonly string[] AwakenEnd = { "Play_Minato_AwakenEnd_0" };
        public static readonly string[] KcmFinisher = { "Play_Minato_KcmFinisher_0" };
        public static readonly string[] KcmThrow = { "Play_Minato_KcmThrow_0" };
        public static readonly string[] Hurt = { "Play_Minato_Hurt_0", "Play_Minato_Hurt_1" };
        public static readonly string[] Death = { "Play_Minato_Death_0" };
    }
}
