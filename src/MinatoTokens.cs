/*
 * Registers the survivor's display text in English and Spanish with Modules.Language, under keys
 * that all start with the QUANENIA_MINATO_ prefix. Init runs the two builders in turn, and both
 * write the same set of keys, so each Spanish text lines up with an English one token for token.
 * The skill descriptions are interpolated strings that take their numbers from MinatoStaticValues
 * and KyuubiMode.KyuubiStaticValues. The text therefore reflects those values as they stand when
 * Init runs. English entries go through the two-argument Add, while Spanish entries go through an
 * overload that repeats each entry once per Spanish locale code.
 */
using System;

namespace MinatoMod.Survivors.Minato
{
    public static class MinatoTokens
    {
        /// <summary>
        /// Turns a coefficient into the whole-number percent shown in descriptions: 0.8 gives "80"
        /// and 1.5 gives "150". The "0" format keeps no decimals, so 0.1234 would show as "12".
        /// Float products such as 100f * 0.3f can land a hair off 30, and the rounding hides that.
        /// </summary>
        private static string P(float coefficient) => (100f * coefficient).ToString("0");

        /// <summary>
        /// English is added first, then Spanish. Neither builder uses anything the other one
        /// produces.
        /// </summary>
        public static void Init()
        {
            AddEnglish();
            AddSpanish();
        }

        /// <summary>
        /// Builds every English string and hands each one to the Modules.Language.Add overload that
        /// takes no language code.
        /// </summary>
        private static void AddEnglish()
        {
            string prefix = "QUANENIA_MINATO_";
            // Environment.NewLine is "\r\n" on Windows and "\n" elsewhere, so the description's
            // line breaks follow the platform the game runs on.
            string nl = Environment.NewLine;
            // Only the opening sentence comes before the <color=#CCD3E0> tag. Everything after it,
            // the tips each led by "< ! >" and split by blank lines, takes that colour in
            // rich-text display. Unlike the skill texts, this paragraph contains no numbers from
            // MinatoStaticValues, so its wording does not follow changes to them.
            string paragraph = "Minato is the Yellow Flash: he plants the Hiraishin formula with his kunai and appears wherever it is, in an instant.<color=#CCD3E0>" + nl + nl + $"< ! > Every blow writes a seal on the enemy, with no limit.{nl}{nl}< ! > Arriving by Hiraishin at a sealed enemy cashes every seal in: one cut each. Hit, hit, flash, repeat.{nl}{nl}< ! > Hiraishin throws a kunai. Aim at a kunai or a sealed enemy and the same key takes you there for free (the golden rings by your crosshair tell you when).{nl}{nl}< ! > Press again while a kunai still flies to catch it in the air.{nl}{nl}< ! > Chakra control: hold Jump against a wall to run on it.{nl}{nl}< ! > Arrivals, Senko cuts and kills fill the Nine-Tails' chakra: press X to take on the Chakra Mode.{nl}{nl}";

            Modules.Language.Add(prefix + "NAME", "Minato");
            Modules.Language.Add(prefix + "DESCRIPTION", paragraph);
            Modules.Language.Add(prefix + "SUBTITLE", "The Yellow Flash");
            Modules.Language.Add(prefix + "LORE",
                "The Fourth Hokage of the Leaf. In the war they gave an order for him alone: if you meet the Yellow Flash, flee. His kunai carried a formula, and wherever one landed, he was already there.");
            Modules.Language.Add(prefix + "OUTRO_FLAVOR", "..and so he left, in a flash of yellow light.");
            Modules.Language.Add(prefix + "OUTRO_FAILURE", "..and so he vanished, and no formula brought him back.");

            Modules.Language.Add(prefix + "PASSIVE_NAME", "Hiraishin Formula");
            // Three sentences joined with +. sealDuration with "0" gives "8s". P(0.8) gives 80%
            // per seal, and markSpentCooldown gives "-1s". The Yellow Flash part uses P for both
            // speeds (+30%) and "0.#" for 1.5s. The "+" and "-" signs are literal text and do not
            // come from the values.
            Modules.Language.Add(prefix + "PASSIVE_DESCRIPTION",
                $"Every blow writes a <style=cIsUtility>seal</style> on the enemy ({MinatoStaticValues.sealDuration:0}s, no limit). " +
                $"Arriving by Hiraishin at a sealed enemy <style=cIsDamage>cashes them in</style>: <style=cIsDamage>{P(MinatoStaticValues.sealCutDamageCoefficient)}%</style> a seal and <style=cIsUtility>-{MinatoStaticValues.markSpentCooldown:0}s</style> to your cooldowns. " +
                $"<style=cIsUtility>Yellow Flash</style>: every arrival gives <style=cIsDamage>+{P(MinatoStaticValues.flashAttackSpeed)}% attack speed</style> and <style=cIsUtility>+{P(MinatoStaticValues.flashMoveSpeed)}% speed</style> for {MinatoStaticValues.flashDuration:0.#}s.");

            Modules.Language.Add(prefix + "PRIMARY_KUNAI_NAME", "Kunai Taijutsu");
            // Reads comboDamage[0] and comboDamage[3], giving "150% to 300%", so only the first
            // and last of the four blows are named. If the array were shorter than four, this line
            // would throw while Init runs.
            Modules.Language.Add(prefix + "PRIMARY_KUNAI_DESCRIPTION",
                $"<style=cIsUtility>Agile.</style> Four blows for <style=cIsDamage>{P(MinatoStaticValues.comboDamage[0])}%</style> to <style=cIsDamage>{P(MinatoStaticValues.comboDamage[3])}%</style>; one aimed at an enemy up to {MinatoStaticValues.flashStepRange:0}m away <style=cIsUtility>flashes you to it</style>. " +
                $"In the air, looking down, a dive: <style=cIsDamage>{P(MinatoStaticValues.diveDamageCoefficient)}%</style> in {MinatoStaticValues.diveRadius:0}m.");

            Modules.Language.Add(prefix + "SECONDARY_RASENGAN_NAME", "Rasengan");
            // The base burst quotes rasenganDamageCoefficient and rasenganRadius as "500% in 5m".
            // The mark case quotes 1000% in 6m and +100% per seal swallowed. The seal radius
            // constants are not quoted.
            Modules.Language.Add(prefix + "SECONDARY_RASENGAN_DESCRIPTION",
                $"Charge and burst: <style=cIsDamage>{P(MinatoStaticValues.rasenganDamageCoefficient)}%</style> in {MinatoStaticValues.rasenganRadius:0}m, <style=cIsDamage>stunning</style>. " +
                $"Aimed at a <style=cIsUtility>mark</style>, appear there: <style=cIsDamage>{P(MinatoStaticValues.rasenganMarkDamageCoefficient)}%</style> in {MinatoStaticValues.rasenganMarkRadius:0}m, <style=cIsDamage>swallowing the seals</style> it reaches (+{P(MinatoStaticValues.rasenganSealDamageCoefficient)}% each).");

            Modules.Language.Add(prefix + "UTILITY_HIRAISHIN_NAME", "Hiraishin");
            // With the current values this reads 200% for the thrown kunai, 90m reach, a 250% cut
            // and a 150% burst in 5m, followed by "3 kunai". The burst numbers come from the
            // arrival burst constants, which sit outside the Hiraishin region.
            Modules.Language.Add(prefix + "UTILITY_HIRAISHIN_DESCRIPTION",
                $"Throw a kunai (<style=cIsDamage>{P(MinatoStaticValues.kunaiDamageCoefficient)}%</style>) that sticks where it lands. " +
                $"Aimed at a kunai or a sealed enemy within {MinatoStaticValues.jumpRange:0}m, <style=cIsUtility>appear there for free</style>: by an enemy, a cut for <style=cIsDamage>{P(MinatoStaticValues.arrivalCutDamageCoefficient)}%</style> and its seals cashed in. " +
                $"Every arrival bursts for <style=cIsDamage>{P(MinatoStaticValues.arrivalBurstDamageCoefficient)}%</style> in {MinatoStaticValues.arrivalBurstRadius:0}m. {MinatoStaticValues.kunaiCharges} kunai.");

            Modules.Language.Add(prefix + "SPECIAL_SENKO_NAME", "Senko");
            // senkoMaxTargets is an int and is printed without a format. senkoRange uses "0", so
            // the text reads "up to 7 enemies (45m)".
            Modules.Language.Add(prefix + "SPECIAL_SENKO_DESCRIPTION",
                $"Homing kunai at up to {MinatoStaticValues.senkoMaxTargets} enemies ({MinatoStaticValues.senkoRange:0}m), and you <style=cIsUtility>appear by each in turn</style>: <style=cIsDamage>{P(MinatoStaticValues.senkoDamageCoefficient)}%</style> and their seals cashed in. <style=cIsUtility>Invulnerable</style>.");

            Modules.Language.Add(prefix + "SKIN_JONIN_NAME", "Jonin");

            // HUD
            Modules.Language.Add(prefix + "HUD_HIRAISHIN", "HIRAISHIN");
            Modules.Language.Add(prefix + "HUD_OUT_OF_REACH", "OUT OF REACH");
            Modules.Language.Add(prefix + "HUD_CATCH", "CATCH");
            Modules.Language.Add(prefix + "HUD_BLINK", "FLASH");

            // Chakra Mode
            Modules.Language.Add(prefix + "KYUUBI_NAME", "Nine-Tails Chakra Mode");
            // The Chakra Mode texts take their own numbers from KyuubiMode.KyuubiStaticValues.
            // Here leftoverSealRadius and exhaustionDuration are printed with no decimals.
            Modules.Language.Add(prefix + "KYUUBI_DESCRIPTION",
                $"Arrivals, Senko and kills fill it. From a quarter: <style=cIsUtility>every hit marks</style>, Hiraishin anywhere, allies taken along. " +
                $"Turn back with X: what's left <style=cIsDamage>seals every enemy</style> within {KyuubiMode.KyuubiStaticValues.leftoverSealRadius:0}m. Let it run out: <style=cIsHealth>no Hiraishin for {KyuubiMode.KyuubiStaticValues.exhaustionDuration:0}s</style>.");
            Modules.Language.Add(prefix + "KYUUBI_BLOWS_NAME", "Chakra Mode Taijutsu");
            // Reads index 3 of the KyuubiMode comboDamage array, so that array also needs at least
            // four entries for Init to finish.
            Modules.Language.Add(prefix + "KYUUBI_BLOWS_DESCRIPTION",
                $"<style=cIsUtility>Agile.</style> Blows with the chakra arms, up to <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.comboDamage[3])}%</style>; <style=cIsUtility>every hit marks</style>. Dive: <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.diveDamageCoefficient)}%</style> in {KyuubiMode.KyuubiStaticValues.diveRadius:0}m.");
            Modules.Language.Add(prefix + "KYUUBI_RASENGAN_NAME", "Rasengan");
            Modules.Language.Add(prefix + "KYUUBI_RASENGAN_DESCRIPTION",
                $"A bigger Rasengan: <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.rasenganDamageCoefficient)}%</style> in {KyuubiMode.KyuubiStaticValues.rasenganRadius:0}m, or at a mark <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.rasenganMarkDamageCoefficient)}%</style> in {KyuubiMode.KyuubiStaticValues.rasenganMarkRadius:0}m.");
            Modules.Language.Add(prefix + "KYUUBI_HIRAISHIN_NAME", "Golden Hiraishin");
            // Mixes two sources. The cut uses MinatoStaticValues.arrivalCutDamageCoefficient, the
            // same value the normal Hiraishin text quotes. Range, carry radius, burst and charge
            // count come from KyuubiStaticValues.
            Modules.Language.Add(prefix + "KYUUBI_HIRAISHIN_DESCRIPTION",
                $"<style=cIsUtility>Appear where you aim</style> (up to {KyuubiMode.KyuubiStaticValues.blinkRange:0}m), at a mark or at an ally; allies within {KyuubiMode.KyuubiStaticValues.carryRadius:0}m <style=cIsUtility>go with you</style>. " +
                $"By an enemy, a cut for <style=cIsDamage>{P(MinatoStaticValues.arrivalCutDamageCoefficient)}%</style>. Every arrival bursts for <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.armsDamageCoefficient)}%</style> in {KyuubiMode.KyuubiStaticValues.armsRadius:0}m. {KyuubiMode.KyuubiStaticValues.kunaiCharges} charges.");
            Modules.Language.Add(prefix + "KYUUBI_CLONE_NAME", "Hiraishin: Clone Rasengan");
            Modules.Language.Add(prefix + "KYUUBI_CLONE_DESCRIPTION",
                $"Throw a chakra kunai: a clone falls on it with a <style=cIsDamage>giant Rasengan</style>, <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.cloneDamageCoefficient)}%</style> in {KyuubiMode.KyuubiStaticValues.cloneRadius:0}m, <style=cIsDamage>stunning</style>.");
        }

        /// <summary>
        /// Mirrors AddEnglish key for key, with the same numbers and formats. Each entry goes
        /// through the two-string AddSpanish overload, which C# tells apart from this parameterless
        /// method by its arguments.
        /// </summary>
        private static void AddSpanish()
        {
            string prefix = "QUANENIA_MINATO_";
            string nl = Environment.NewLine;
            // Keeps the same colour tag, "< ! >" markers and order of tips as the English
            // paragraph.
            string paragraph = "Minato es el Destello Amarillo: siembra la fórmula del Hiraishin con sus kunai y aparece donde esté, al instante.<color=#CCD3E0>" + nl + nl + $"< ! > Cada golpe escribe un sello en el enemigo, sin límite.{nl}{nl}< ! > Llegar por Hiraishin a un enemigo sellado cobra todos sus sellos: un corte por cada uno. Golpe, golpe, destello, otra vez.{nl}{nl}< ! > Hiraishin lanza un kunai. Apunta a un kunai o a un enemigo sellado y la misma tecla te lleva allí gratis (los aros dorados junto a la mira te avisan).{nl}{nl}< ! > Pulsa otra vez mientras un kunai aún vuela para atraparlo en el aire.{nl}{nl}< ! > Control del chakra: mantén Saltar contra una pared para correr por ella.{nl}{nl}< ! > Las llegadas, los cortes del Senko y las bajas llenan el chakra del Kyūbi: pulsa X para el Modo Chakra.{nl}{nl}";

            AddSpanish(prefix + "NAME", "Minato");
            AddSpanish(prefix + "DESCRIPTION", paragraph);
            AddSpanish(prefix + "SUBTITLE", "El Destello Amarillo");
            AddSpanish(prefix + "LORE",
                "El Cuarto Hokage de la Hoja. En la guerra se dio una orden solo para él: si te cruzas con el Destello Amarillo, huye. Sus kunai llevaban una fórmula, y dondequiera que cayera uno, él ya estaba allí.");
            AddSpanish(prefix + "OUTRO_FLAVOR", "..y así se fue, en un destello de luz amarilla.");
            AddSpanish(prefix + "OUTRO_FAILURE", "..y así desapareció, y ninguna fórmula lo trajo de vuelta.");

            AddSpanish(prefix + "PASSIVE_NAME", "Fórmula del Hiraishin");
            // The Spanish text puts a space between a number and its unit ("8 s"), where English
            // writes "8s". The values and format strings are the same as in the English passive.
            AddSpanish(prefix + "PASSIVE_DESCRIPTION",
                $"Cada golpe escribe un <style=cIsUtility>sello</style> en el enemigo ({MinatoStaticValues.sealDuration:0} s, sin límite). " +
                $"Llegar por Hiraishin a un enemigo sellado <style=cIsDamage>los cobra</style>: <style=cIsDamage>{P(MinatoStaticValues.sealCutDamageCoefficient)}%</style> por sello y <style=cIsUtility>-{MinatoStaticValues.markSpentCooldown:0} s</style> a tus recargas. " +
                $"<style=cIsUtility>Destello Amarillo</style>: cada llegada da <style=cIsDamage>+{P(MinatoStaticValues.flashAttackSpeed)}% de velocidad de ataque</style> y <style=cIsUtility>+{P(MinatoStaticValues.flashMoveSpeed)}% de velocidad</style> durante {MinatoStaticValues.flashDuration:0.#} s.");

            AddSpanish(prefix + "PRIMARY_KUNAI_NAME", "Taijutsu con kunai");
            AddSpanish(prefix + "PRIMARY_KUNAI_DESCRIPTION",
                $"<style=cIsUtility>Ágil.</style> Cuatro golpes de <style=cIsDamage>{P(MinatoStaticValues.comboDamage[0])}%</style> a <style=cIsDamage>{P(MinatoStaticValues.comboDamage[3])}%</style>; uno apuntado a un enemigo a {MinatoStaticValues.flashStepRange:0} m <style=cIsUtility>te lleva a él en un destello</style>. " +
                $"En el aire, mirando abajo, un picado: <style=cIsDamage>{P(MinatoStaticValues.diveDamageCoefficient)}%</style> en {MinatoStaticValues.diveRadius:0} m.");

            AddSpanish(prefix + "SECONDARY_RASENGAN_NAME", "Rasengan");
            AddSpanish(prefix + "SECONDARY_RASENGAN_DESCRIPTION",
                $"Embiste y estalla: <style=cIsDamage>{P(MinatoStaticValues.rasenganDamageCoefficient)}%</style> en {MinatoStaticValues.rasenganRadius:0} m, <style=cIsDamage>aturde</style>. " +
                $"Apuntado a una <style=cIsUtility>marca</style>, apareces allí: <style=cIsDamage>{P(MinatoStaticValues.rasenganMarkDamageCoefficient)}%</style> en {MinatoStaticValues.rasenganMarkRadius:0} m y <style=cIsDamage>se traga los sellos</style> que alcanza (+{P(MinatoStaticValues.rasenganSealDamageCoefficient)}% cada uno).");

            AddSpanish(prefix + "UTILITY_HIRAISHIN_NAME", "Hiraishin");
            AddSpanish(prefix + "UTILITY_HIRAISHIN_DESCRIPTION",
                $"Lanza un kunai (<style=cIsDamage>{P(MinatoStaticValues.kunaiDamageCoefficient)}%</style>) que se clava donde cae. " +
                $"Apuntando a un kunai o a un enemigo sellado a {MinatoStaticValues.jumpRange:0} m, <style=cIsUtility>apareces allí gratis</style>: junto a un enemigo, un corte de <style=cIsDamage>{P(MinatoStaticValues.arrivalCutDamageCoefficient)}%</style> y cobras sus sellos. " +
                $"Cada llegada estalla con <style=cIsDamage>{P(MinatoStaticValues.arrivalBurstDamageCoefficient)}%</style> en {MinatoStaticValues.arrivalBurstRadius:0} m. {MinatoStaticValues.kunaiCharges} kunai.");

            AddSpanish(prefix + "SPECIAL_SENKO_NAME", "Senko");
            AddSpanish(prefix + "SPECIAL_SENKO_DESCRIPTION",
                $"Kunai teledirigidos a hasta {MinatoStaticValues.senkoMaxTargets} enemigos ({MinatoStaticValues.senkoRange:0} m) y <style=cIsUtility>apareces junto a cada uno</style>: <style=cIsDamage>{P(MinatoStaticValues.senkoDamageCoefficient)}%</style> y cobras sus sellos. <style=cIsUtility>Invulnerable</style>.");

            // Jōnin here, and Kyūbi in the Chakra Mode keys, carry macrons that the English texts
            // leave out.
            AddSpanish(prefix + "SKIN_JONIN_NAME", "Jōnin");

            AddSpanish(prefix + "HUD_HIRAISHIN", "HIRAISHIN");
            AddSpanish(prefix + "HUD_OUT_OF_REACH", "FUERA DE ALCANCE");
            AddSpanish(prefix + "HUD_CATCH", "ATRAPAR");
            AddSpanish(prefix + "HUD_BLINK", "DESTELLO");

            AddSpanish(prefix + "KYUUBI_NAME", "Modo Chakra del Kyūbi");
            // Reads the same two KyuubiStaticValues as the English description.
            AddSpanish(prefix + "KYUUBI_DESCRIPTION",
                $"Lo llenan las llegadas, el Senko y las bajas. Desde un cuarto: <style=cIsUtility>cada golpe marca</style>, Hiraishin a donde apuntes y llevas a tus aliados. " +
                $"Vuelve con X: lo que quede <style=cIsDamage>sella a cada enemigo</style> a {KyuubiMode.KyuubiStaticValues.leftoverSealRadius:0} m. Si se agota: <style=cIsHealth>sin Hiraishin {KyuubiMode.KyuubiStaticValues.exhaustionDuration:0} s</style>.");
            AddSpanish(prefix + "KYUUBI_BLOWS_NAME", "Taijutsu del Modo Chakra");
            AddSpanish(prefix + "KYUUBI_BLOWS_DESCRIPTION",
                $"<style=cIsUtility>Ágil.</style> Golpes con los brazos de chakra, hasta <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.comboDamage[3])}%</style>; <style=cIsUtility>cada golpe marca</style>. Picado: <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.diveDamageCoefficient)}%</style> en {KyuubiMode.KyuubiStaticValues.diveRadius:0} m.");
            AddSpanish(prefix + "KYUUBI_RASENGAN_NAME", "Rasengan");
            AddSpanish(prefix + "KYUUBI_RASENGAN_DESCRIPTION",
                $"Un Rasengan más grande: <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.rasenganDamageCoefficient)}%</style> en {KyuubiMode.KyuubiStaticValues.rasenganRadius:0} m, o en una marca <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.rasenganMarkDamageCoefficient)}%</style> en {KyuubiMode.KyuubiStaticValues.rasenganMarkRadius:0} m.");
            AddSpanish(prefix + "KYUUBI_HIRAISHIN_NAME", "Hiraishin dorado");
            AddSpanish(prefix + "KYUUBI_HIRAISHIN_DESCRIPTION",
                $"<style=cIsUtility>Apareces donde apuntes</style> (hasta {KyuubiMode.KyuubiStaticValues.blinkRange:0} m), en una marca o en un aliado; los aliados a {KyuubiMode.KyuubiStaticValues.carryRadius:0} m <style=cIsUtility>van contigo</style>. " +
                $"Junto a un enemigo, un corte de <style=cIsDamage>{P(MinatoStaticValues.arrivalCutDamageCoefficient)}%</style>. Cada llegada estalla con <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.armsDamageCoefficient)}%</style> en {KyuubiMode.KyuubiStaticValues.armsRadius:0} m. {KyuubiMode.KyuubiStaticValues.kunaiCharges} cargas.");
            AddSpanish(prefix + "KYUUBI_CLONE_NAME", "Hiraishin: Rasengan del clon");
            AddSpanish(prefix + "KYUUBI_CLONE_DESCRIPTION",
                $"Lanza un kunai de chakra: un clon cae sobre él con un <style=cIsDamage>Rasengan gigante</style>, <style=cIsDamage>{P(KyuubiMode.KyuubiStaticValues.cloneDamageCoefficient)}%</style> en {KyuubiMode.KyuubiStaticValues.cloneRadius:0} m, <style=cIsDamage>aturde</style>.");
        }

        /// <summary>
        /// BCP 47 codes for Latin American Spanish and Spanish as used in Spain. A code added here
        /// would receive every Spanish text.
        /// </summary>
        private static readonly string[] spanishLanguages = { "es-419", "es-ES" };

        /// <summary>
        /// Calls the three-argument Modules.Language.Add once per code in spanishLanguages, with
        /// the same token and text each time. With two codes, every Spanish string is added twice,
        /// once per locale, and an empty array would add nothing.
        /// </summary>
        private static void AddSpanish(string token, string text)
        {
            foreach (string language in spanishLanguages)
            {
                Modules.Language.Add(token, text, language);
            }
        }
    }
}
