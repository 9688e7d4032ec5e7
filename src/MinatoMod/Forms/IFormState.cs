namespace MinatoMod.Forms
{
    // Marks the states that belong to a form's skills.
    public interface IFormState { }
}
