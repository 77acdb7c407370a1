namespace NetCommonLib
{
    /// <summary>
    /// The drugs the simulation knows.
    /// </summary>
    public enum DrugEnum
    {
        Adrenaline,
        Amiodarone,
        Morphine,
        Salbutamol,
        Nitroglycerin,
        Saline
    }

    public enum DrugCategory
    {
        Cardiac,
        Analgesic,
        Respiratory,
        Fluid
    }

    /// <summary>
    /// How a drug is given; infusions, nebulizers and dermal drugs stay active until ended.
    /// </summary>
    public enum AdminType
    {
        Bolus,
        Infusion,
        Nebulizer,
        Dermal
    }

    /// <summary>
    /// The picture shown for a drug.
    /// </summary>
    public enum FocusPictureType
    {
        None,
        Syringe,
        InfusionBag,
        Nebulizer,
        Patch
    }

    /// <summary>
    /// Where the simulation runs: on a server, or in the client's own process.
    /// </summary>
    public enum ExecutionMode
    {
        SERVER,
        LOCAL
    }

    /// <summary>
    /// One window property in ModifyWindowProperties: leave it, set it, or clear it.
    /// </summary>
    public enum SetWindowPropertyEnum
    {
        NoChange,
        Set,
        Clear
    }
}
