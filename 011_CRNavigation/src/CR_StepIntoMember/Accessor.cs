namespace CR_StepIntoMember
{
    /// <summary>The accessor of a property or event a step into stops in: its getter or setter, its adder or remover; None for a method.</summary>
    enum Accessor
    {
        None,
        Getter,
        Setter,
        Adder,
        Remover
    }
}
