/*
 * Grid cell state: None, or answered correctly or incorrectly.
 */
namespace MelvoRio.CantWaitToLearn.Interactions.MG22000
{
    public enum EquationsGridCellState 
    { 
        None, 
        AnsweredCorrectly, 
        AnsweredIncorrectly
    }
}
