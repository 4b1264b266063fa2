namespace paravili.Steps
{
    /// <summary>
    /// A step of any type, so that steps of different types can follow one another.
    /// </summary>
    public interface IProcessStep
    {
        object Process(object toProcess);
    }
}
