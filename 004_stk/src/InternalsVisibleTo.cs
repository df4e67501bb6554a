// The tests (tests/, assembly Tests) reach the game's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
