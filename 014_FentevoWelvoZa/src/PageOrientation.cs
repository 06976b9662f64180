namespace Fentevo.WelvoZa
{
    /// <summary>
    /// Portrait is zero and so is the default for an unset field.
    /// </summary>
    public enum PageOrientation { Portrait, Landscape };
}
