/*
 * Checks the word list: IsWord must accept a listed word and reject both a non-word and the
 * two-letter "ca". GetWord must build a valid word only from the letters it is given, or return
 * null when none can be made.
 */
using LORDELIO;
using Xunit;

namespace AvatarWordWave.Tests
{
    public class SpellingTests
    {
        /// <summary>
        /// The list is loaded once, before any test in the class runs.
        /// </summary>
        static SpellingTests()
        {
            Spelling.Initialize();
        }

        [Fact]
        public void IsWordAcceptsAListedWordAndRejectsOthers()
        {
            Assert.True(Spelling.IsWord("cat".ToCharArray()));
            Assert.False(Spelling.IsWord("qzx".ToCharArray()));
            Assert.False(Spelling.IsWord("ca".ToCharArray()));
        }

        [Fact]
        public void GetWordMakesAWordFromTheGivenLettersOnly()
        {
            char[] letters = "tacq".ToCharArray();
            char[] word = Spelling.GetWord(letters);

            Assert.NotNull(word);
            Assert.True(Spelling.IsWord(word));
            foreach (char c in word)
                Assert.True(System.Array.IndexOf(letters, c) >= 0);
            // No word can be made from q, q, x and z, so null is expected.
            Assert.Null(Spelling.GetWord("qqxz".ToCharArray()));
        }
    }
}
