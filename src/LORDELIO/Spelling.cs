/*
 * Loads a word list into a letter tree with one root per lowercase letter, keeping only words of 3
 * to 7 characters. It then checks whether a letter array spells a word, and picks a random word
 * that can be made from a given set of letters. Each node knows its parent and depth, so a found
 * node can be turned back into its word.
 */
using System.Collections.Generic;
using System.IO;

using FlatRedBall;

namespace LORDELIO
{
    public class Spelling
    {
        /// <summary>
        /// Filled by Initialize, which must run before IsWord or GetWord.
        /// </summary>
        public static Words words;
        public static List<Node> validWords;
        public static int[] letterCounts;

        public Spelling()
        {
        }

        public static void Initialize()
        {
            validWords = new List<Node>();
            words = new Words();
            using (StreamReader reader = new StreamReader("Content/dictionary.txt"))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    // Keeps lines of 3 to 7 characters; the first character picks the root, so
                    // lines are expected in lowercase.
                    if (line.Length > 2 && line.Length <= 7)
                    {
                        Node root = words.Tree[line[0] - 'a'];
                        AddWord(line, 0, ref root, ref root);
                    }
                }
            }
        }

        /// <summary>
        /// Walks the tree one letter at a time from the root of the first letter. It returns true
        /// only if every letter is lowercase, every child exists and the last node ends a word.
        /// </summary>
        public static bool IsWord(char[] word)
        {
            int index = 0;

            if (word[index] >= 'a' && word[index] <= 'z')
            {
                Node root = words.Tree[word[index] - 'a'];

                while (index < word.Length)
                {
                    if (index + 1 == word.Length)
                    {
                        if (root.isWord)
                            return true;

                        return false;
                    }

                    index++;
                    if (word[index] >= 'a' && word[index] <= 'z')
                    {
                        if (root.children != null)
                        {
                            if (root.children[word[index] - 'a'] != null)
                                root = root.children[word[index] - 'a'];
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Tries each position's letter as the first letter, with that letter removed from the
        /// counts, and collects every word node reachable with the letters left; any character
        /// outside a-z returns null. A letter that appears twice is tried as a start twice, so its
        /// words are listed twice and weigh more in the random pick. Example: "tca" finds "cat"
        /// when starting from c.
        /// </summary>
        public static char[] GetWord(char[] letters)
        {
            letterCounts = new int[26];
            for (int i = 0; i < letters.Length; i++)
            {
                if (letters[i] >= 'a' && letters[i] <= 'z')
                    letterCounts[letters[i] - 'a']++;
                else
                    return null;
            }

            validWords.Clear();
            for (int i = 0; i < letters.Length; i++)
            {
                letterCounts[letters[i] - 'a']--;
                FindWords(letterCounts, words.Tree[letters[i] - 'a'], validWords);
                letterCounts[letters[i] - 'a']++;
            }

            if (validWords.Count > 0)
                return validWords[FlatRedBallServices.Random.Next(validWords.Count)].ToWord();

            return null;
        }

        /// <summary>
        /// Depth-first search that adds any node ending a word and descends only into letters still
        /// left in counts. Each count is restored on return, so the array is unchanged afterward.
        /// </summary>
        public static void FindWords(int[] counts, Node root, List<Node> words)
        {
            if (root.isWord)
            {
                words.Add(root);
            }

            for (int i = 0; i < 26; i++)
            {
                if (counts[i] > 0 && root.children != null && root.children[i] != null)
                {
                    counts[i]--;
                    FindWords(counts, root.children[i], words);
                    counts[i]++;
                }
            }
        }

        /// <summary>
        /// Passes the child slot by ref so a missing node is created in place. Each node's length
        /// is its depth: for "cat" the nodes c, a and t get 1, 2 and 3, and only t is marked as a
        /// word.
        /// </summary>
        public static void AddWord(string word, int offset, ref Node root, ref Node parent)
        {
            if (root == null)
            {
                root = new Node();
                root.letter = word[offset];
                root.parent = parent;
            }
            offset++;
            root.length = offset;
            if (offset == word.Length)
            {
                root.isWord = true;
                return;
            }
            if (root.children == null)
                root.children = new Node[26];

            AddWord(word, offset, ref root.children[word[offset] - 'a'], ref root);
        }

    }

    public class Words
    {
        public List<Node> Tree;
        
        public Words()
        {
            Initialize();
        }

        public void Initialize()
        {
            Tree = new List<Node>();
            for (int i = 0; i < 26; i++)
            {
                Node tree = new Node();
                tree.letter = (char)('a' + i);
                tree.isWord = false;
                tree.length = 1;
                Tree.Add(tree);
            }
        }
    }

    public class Node
    {
        public char letter;
        public bool isWord;
        public int length;
        public Node parent;
        public Node[] children;

        public Node()
        {
        }

        /// <summary>
        /// Fills the array from the end by following parent links length-1 times; for the t of
        /// "cat", length 3 gives t, then a, then c.
        /// </summary>
        public char[] ToWord()
        {
            char[] w = new char[length];
            w[length - 1] = letter;

            int i = length - 2;
            Node prev = this;
            for (; i >= 0; i--)
            {
                prev = prev.parent;
                w[i] = prev.letter;
            }

            return w;
        }
    }
}
