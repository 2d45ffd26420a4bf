namespace MelvoRio.CantWaitToLearn.Helper
{
    /// <summary>
    /// none is zero, so an unset operator means no operator.
    /// </summary>
    public enum EquationOperator
    {
        none,
        plus,
        minus,
        divide,
        multiply,
        equals, //used for special cases
        bracket //used for composing the operator
    }
}
