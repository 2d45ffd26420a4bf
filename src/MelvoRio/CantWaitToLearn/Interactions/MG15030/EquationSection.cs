/*
 * Three equation sections: two multiplications and an addition.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.MG15030
{
    public enum EquationSection
    {
        FirstMultiplication,
        SecondMultiplication,
        Addition
    }
}
