namespace MinatoMod.Survivors.Minato.SkillStates
{
    // Marks the Body states that hold the rasengan orb; RasenganCast clears the orb once the Body
    // machine leaves them.
    public interface IRasenganState { }
}
