/*
 * Declares the callback signature for highscore changes, passing the component and a highscore.
 */
namespace Highscores
{
    public delegate void HighscoresChanged(HighscoreComponent sender, Highscore highestScore);
}
