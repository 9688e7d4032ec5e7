namespace MinatoMod.Modules.Characters
{
    // Item display rules for a character's model; Minato has none.
    public abstract class ItemDisplaysBase { }
}
