/*
 * Generates random player names from a fixed table of 300 full names and returns each one
 * shortened to an initial and a surname. GetFullName draws one table entry with FlatRedBall's
 * shared random generator and cuts it down. GetFullNameUnique calls GetFullName repeatedly until
 * the result differs from the Name of each of the first numP entries in GameData.Player.
 * Uniqueness is therefore judged on the shortened string, using ordinal, case-sensitive
 * comparison, and there is no limit on how many draws that takes.
 */
namespace LORDELIO
{
    /// <summary>
    /// Holds no state of its own. Both methods are static and draw from FlatRedBallServices.Random,
    /// so the names produced depend on that shared generator and on any other code drawing from it.
    /// </summary>
    public class RandomNames
    {
        /// <summary>
        /// Returns a random name using Full Name.
        /// This will check all the available full names, and return uniques.
        /// </summary>
        public static string GetFullNameUnique(int numP)
        {
            // Always overwritten by the first GetFullName call before it is returned, so the empty
            // start value is never the result.
            string result = "";
            bool isDone = false;

            // Repeats until one full pass over the players finds no match. There is no attempt
            // cap, so the call returns only once a name nobody in range holds has been drawn.
            while (isDone == false)
            {
                // Each attempt starts out assumed good and is marked for retry only if a clash is
                // found below.
                isDone = true;

                // Every attempt draws a fresh name rather than adjusting the last one, so attempts
                // are independent. Example: with numP = 4 and four players holding distinct
                // shortened names from this table, a draw clashes with chance 4/300. The loop
                // therefore almost always ends on the first or second attempt.
                result = GetFullName();

                // Only indexes 0 to numP - 1 are checked. With numP of 0 the loop body never runs,
                // so the first draw is returned as it is. Players beyond numP are never compared,
                // even if they hold the same name.
                for (int i = 0; i < numP; ++i)
                {
                    // String == is ordinal and case-sensitive and compares against the shortened
                    // form. A Name stored as the full entry "FERNANDO Vesely" would therefore not
                    // clash with the drawn "F Vesely".
                    if (result == GameData.Player[i].Name)
                    {
                        // One match is enough to reject this draw; the flag keeps the outer loop
                        // going for another attempt.
                        isDone = false;
                        // Skips the remaining players, since one clash already decides the
                        // attempt.
                        break;
                    }
                }
            }
            // The result differed from the checked names at the moment of checking, but it is not
            // written into GameData here. The caller has to store it before the next call if later
            // calls are to avoid it.
            return result;
        }
        /// <summary>
        /// Returns a random name, shortened to the first initial and the surname.
        /// </summary>
        public static string GetFullName()
        {
            // Stays empty only on the paths for num 0 and 2, which the fixed num below never
            // takes.
            string name = "";
            // A fixed local set to 1, so the outer switch always takes case 1 and the other cases
            // never run as written.
            int num = 1;
            switch (num)
            {
                // The only reachable branch; it holds the whole name table.
                case 1:
                    // With the usual exclusive upper bound, Next(1, 301) returns 1 through 300,
                    // and each of those values has exactly one case below. Every draw therefore
                    // assigns a name, each with a chance of 1 in 300.
                    switch (FlatRedBall.FlatRedBallServices.Random.Next(1, 301))
                    {
                        // Every entry is an upper-case given name, a space, then a surname, and
                        // the return statement depends on that space. Given names repeat across
                        // entries, so shortened results differ mostly by surname.
                        case 1: name = "FERNANDO Vesely"; break;
                        // Case numbers map one-to-one to draw values. Reordering or swapping
                        // entries changes which name a given random value produces, but not the
                        // odds.
                        case 2: name = "MAX Miceli"; break;
                        case 3: name = "ALLAN Crigger"; break;
                        case 4: name = "LONNIE Cheyne"; break;
                        case 5: name = "MATHEW Perrodin"; break;
                        case 6: name = "LONNIE Taketa"; break;
                        case 7: name = "JAVIER Lisk"; break;
                        case 8: name = "JAMIE Mahood"; break;
                        case 9: name = "JAMIE Shoe"; break;
                        case 10: name = "CLAYTON Segundo"; break;
                        case 11: name = "JESSIE Capellan"; break;
                        case 12: name = "JULIO Broad"; break;
                        case 13: name = "HUGH Fiddler"; break;
                        case 14: name = "JESSIE Larmon"; break;
                        case 15: name = "FERNANDO Steffens"; break;
                        case 16: name = "JAVIER Zachery"; break;
                        case 17: name = "HUGH Mccalister"; break;
                        case 18: name = "DARRYL Carolina"; break;
                        case 19: name = "JESSIE Stivers"; break;
                        case 20: name = "CHRISTIAN Roselli"; break;
                        case 21: name = "CHRISTIAN Mckiernan"; break;
                        case 22: name = "MAX Taggert"; break;
                        case 23: name = "HUGH Gonser"; break;
                        case 24: name = "ALLAN Foutz"; break;
                        case 25: name = "LONNIE Buscemi"; break;
                        case 26: name = "JESSIE Braz"; break;
                        case 27: name = "JAMIE Pickford"; break;
                        case 28: name = "FERNANDO Lever"; break;
                        case 29: name = "KURT Mcilvain"; break;
                        case 30: name = "CLINTON Istre"; break;
                        case 31: name = "CARY Reczek"; break;
                        case 32: name = "ELIJAH Benjamen"; break;
                        case 33: name = "TOBY Edington"; break;
                        case 34: name = "EMILIO Raser"; break;
                        case 35: name = "EMANUEL Swiech"; break;
                        case 36: name = "BRENDAN Punzo"; break;
                        case 37: name = "SANTOS Castrico"; break;
                        case 38: name = "RANDAL Fratus"; break;
                        case 39: name = "ELIJAH Reutter"; break;
                        case 40: name = "DARNELL Genz"; break;
                        case 41: name = "EMILIO Pencil"; break;
                        case 42: name = "BOYD Mentis"; break;
                        case 43: name = "EMMETT Westine"; break;
                        case 44: name = "CARY Wriston"; break;
                        case 45: name = "CARY Wegmann"; break;
                        case 46: name = "EMILIO Rosewell"; break;
                        case 47: name = "MARLON Rupright"; break;
                        case 48: name = "TOMMIE Eisenran"; break;
                        case 49: name = "EMILIO Elbaz"; break;
                        case 50: name = "TOMMIE Havatone"; break;
                        case 51: name = "MARLON Flowe"; break;
                        case 52: name = "ELIJAH Medeiras"; break;
                        case 53: name = "RANDAL Cowick"; break;
                        case 54: name = "RANDAL Garner"; break;
                        case 55: name = "TIMMY Kastanes"; break;
                        case 56: name = "DOMINICK Tansley"; break;
                        case 57: name = "ELIJAH Pear"; break;
                        case 58: name = "WINSTON Wrenberg"; break;
                        case 59: name = "JAN Jansma"; break;
                        case 60: name = "EMILIO Loner"; break;
                        case 61: name = "ALBERT Hinton"; break;
                        case 62: name = "BENJAMIN Ramon"; break;
                        case 63: name = "STEVE Bogart"; break;
                        case 64: name = "DALE Rocha"; break;
                        case 65: name = "ERNEST Mcclean"; break;
                        case 66: name = "ALLEN Eakins"; break;
                        case 67: name = "ANTHONY Wester"; break;
                        case 68: name = "JASON Weis"; break;
                        case 69: name = "AARON Sullivan"; break;
                        case 70: name = "CURTIS Schweitzer"; break;
                        case 71: name = "HARRY Marine"; break;
                        case 72: name = "DANIEL Fellows"; break;
                        case 73: name = "JAMES Chun"; break;
                        case 74: name = "BRUCE Lampley"; break;
                        case 75: name = "JOE Bergman"; break;
                        case 76: name = "ARTHUR Miley"; break;
                        case 77: name = "PATRICK Russo"; break;
                        case 78: name = "MARVIN Avalos"; break;
                        case 79: name = "EDWARD Fordham"; break;
                        case 80: name = "DANNY Borden"; break;
                        case 81: name = "CHRISTOPHER Brainard"; break;
                        case 82: name = "MARVIN Couch"; break;
                        case 83: name = "AARON Daley"; break;
                        case 84: name = "NATHAN Galindo"; break;
                        case 85: name = "HARRY Keating"; break;
                        case 86: name = "CARLOS Halpin"; break;
                        case 87: name = "NORMAN Marchese"; break;
                        case 88: name = "FRED Shouse"; break;
                        case 89: name = "RANDY Sadler"; break;
                        case 90: name = "VINCENT Langer"; break;
                        case 91: name = "BRUCE Lees"; break;
                        case 92: name = "FRANK Yazzie"; break;
                        case 93: name = "PAUL Saenz"; break;
                        case 94: name = "FRED Partin"; break;
                        case 95: name = "TONY Hord"; break;
                        case 96: name = "TODD Goodale"; break;
                        case 97: name = "WILLIAM Eagle"; break;
                        case 98: name = "DAVID Frankel"; break;
                        case 99: name = "AARON Knighten"; break;
                        case 100: name = "ANTONIO Demello"; break;
                        case 101: name = "WAYNE Mcgann"; break;
                        case 102: name = "CURTIS Shafer"; break;
                        case 103: name = "WAYNE Button"; break;
                        case 104: name = "DAVID Trimble"; break;
                        case 105: name = "JUAN Pimental"; break;
                        case 106: name = "BRIAN Pace"; break;
                        case 107: name = "HENRY Henley"; break;
                        case 108: name = "CLARENCE Messick"; break;
                        case 109: name = "MANUEL Eakin"; break;
                        case 110: name = "DOUGLAS Trump"; break;
                        case 111: name = "BENJAMIN Hoopes"; break;
                        case 112: name = "EARL Meeks"; break;
                        case 113: name = "ROGER Kahl"; break;
                        case 114: name = "SEAN Escalante"; break;
                        case 115: name = "CHRISTOPHER Lampkin"; break;
                        case 116: name = "VINCENT Evan"; break;
                        case 117: name = "DENNIS Shope"; break;
                        case 118: name = "RUSSELL Triplett"; break;
                        // Shared surnames still give distinct results when the initials differ:
                        // this entry gives "T Abel", while cases 135 and 146 give "D Abel" and "A
                        // Abel".
                        case 119: name = "THOMAS Abel"; break;
                        case 120: name = "BRIAN Mckelvey"; break;
                        case 121: name = "CHAD Aguilera"; break;
                        case 122: name = "CHRIS Knoll"; break;
                        case 123: name = "RAYMOND Boling"; break;
                        case 124: name = "CRAIG Duck"; break;
                        case 125: name = "HAROLD Hiller"; break;
                        case 126: name = "CHRIS Altman"; break;
                        case 127: name = "EARL Armendariz"; break;
                        case 128: name = "THOMAS Thies"; break;
                        case 129: name = "GERALD Burroughs"; break;
                        case 130: name = "MARTIN Ma"; break;
                        case 131: name = "AARON Kahn"; break;
                        case 132: name = "ERNEST Rick"; break;
                        case 133: name = "STEPHEN Padgett"; break;
                        case 134: name = "GEORGE Lheureux"; break;
                        case 135: name = "DALE Abel"; break;
                        case 136: name = "EUGENE Haas"; break;
                        case 137: name = "NATHAN Schneider"; break;
                        case 138: name = "TRAVIS Brace"; break;
                        case 139: name = "RICHARD Sellers"; break;
                        case 140: name = "ERNEST Kimes"; break;
                        case 141: name = "ERIC Lenoir"; break;
                        case 142: name = "DOUGLAS Breeden"; break;
                        case 143: name = "JOE Dill"; break;
                        case 144: name = "EDWARD Gervais"; break;
                        case 145: name = "CURTIS Gilson"; break;
                        case 146: name = "ALBERT Abel"; break;
                        case 147: name = "TODD Ortiz"; break;
                        case 148: name = "CARLOS Queen"; break;
                        case 149: name = "SHAWN Devine"; break;
                        case 150: name = "CHRISTOPHER Kyles"; break;
                        case 151: name = "SAMUEL Dooley"; break;
                        case 152: name = "CHRIS Brumfield"; break;
                        case 153: name = "RONALD Whitney"; break;
                        case 154: name = "JOSEPH Binette"; break;
                        case 155: name = "STANLEY Northcutt"; break;
                        case 156: name = "FRED Mcgrew"; break;
                        case 157: name = "DAVID Han"; break;
                        case 158: name = "RUSSELL Cover"; break;
                        case 159: name = "LAWRENCE Erskine"; break;
                        case 160: name = "NICHOLAS Chamberlain"; break;
                        case 161: name = "DANNY Majors"; break;
                        case 162: name = "LEONARD Quirk"; break;
                        case 163: name = "JOHNNY Kato"; break;
                        case 164: name = "AARON Wallin"; break;
                        case 165: name = "STEVEN Whittle"; break;
                        case 166: name = "ERNEST Luu"; break;
                        case 167: name = "AARON Blaine"; break;
                        case 168: name = "GARY Levi"; break;
                        case 169: name = "PATRICK Goddard"; break;
                        case 170: name = "BOBBY Fitzpatrick"; break;
                        case 171: name = "RONALD Brophy"; break;
                        case 172: name = "BOBBY Mckee"; break;
                        case 173: name = "LUIS Womble"; break;
                        case 174: name = "BRIAN Oleson"; break;
                        case 175: name = "CHAD Brewer"; break;
                        case 176: name = "TODD Olguin"; break;
                        case 177: name = "GREGORY Mandel"; break;
                        case 178: name = "CHARLES Theobald"; break;
                        case 179: name = "PHILLIP Gerdes"; break;
                        case 180: name = "LEONARD Sweatt"; break;
                        case 181: name = "BRIAN Melo"; break;
                        case 182: name = "SHAWN Kiel"; break;
                        case 183: name = "AARON Delapaz"; break;
                        case 184: name = "CARL Lindner"; break;
                        case 185: name = "ANTONIO Gaylor"; break;
                        case 186: name = "JUSTIN Seaver"; break;
                        case 187: name = "JUAN Stark"; break;
                        case 188: name = "PATRICK Doty"; break;
                        case 189: name = "JASON Glidewell"; break;
                        case 190: name = "MARTIN Hager"; break;
                        case 191: name = "EARL Whitney"; break;
                        case 192: name = "CHRIS Harkey"; break;
                        case 193: name = "JESSE Papa"; break;
                        case 194: name = "CHARLES Austin"; break;
                        case 195: name = "DONALD Belton"; break;
                        case 196: name = "NORMAN Born"; break;
                        case 197: name = "CURTIS Mcauley"; break;
                        case 198: name = "CARLOS Meekins"; break;
                        case 199: name = "LOUIS Torgerson"; break;
                        case 200: name = "VINCENT Rodas"; break;
                        case 201: name = "CLARENCE Ruffner"; break;
                        case 202: name = "CURTIS Zink"; break;
                        case 203: name = "MATTHEW Jorge"; break;
                        case 204: name = "STEVEN Womble"; break;
                        case 205: name = "PHILIP Poland"; break;
                        case 206: name = "PHILIP Slagle"; break;
                        case 207: name = "JEFF Boddie"; break;
                        case 208: name = "JERRY Stadler"; break;
                        case 209: name = "CARL Whaley"; break;
                        case 210: name = "STEPHEN Swenson"; break;
                        case 211: name = "TRAVIS Bingham"; break;
                        case 212: name = "KENNETH Stroud"; break;
                        case 213: name = "DANIEL Nave"; break;
                        case 214: name = "CLARENCE Matz"; break;
                        case 215: name = "CRAIG Ackerman"; break;
                        case 216: name = "ALBERT Chrisson"; break;
                        case 217: name = "PATRICK Laroche"; break;
                        case 218: name = "DAVID Tejada"; break;
                        case 219: name = "MANUEL Lang"; break;
                        case 220: name = "PHILLIP Botts"; break;
                        case 221: name = "JOSEPH Scarberry"; break;
                        case 222: name = "SEAN Rhoades"; break;
                        case 223: name = "BOBBY Benning"; break;
                        case 224: name = "JOSEPH Torrence"; break;
                        case 225: name = "DANIEL Pettit"; break;
                        case 226: name = "TRAVIS Dewberry"; break;
                        case 227: name = "VICTOR Winn"; break;
                        case 228: name = "PHILIP Mccarley"; break;
                        case 229: name = "RUSSELL Crain"; break;
                        case 230: name = "GARY Ruby"; break;
                        case 231: name = "GLENN Montiel"; break;
                        case 232: name = "DONALD Steele"; break;
                        case 233: name = "CURTIS Rittens"; break;
                        case 234: name = "WAYNE Swenson"; break;
                        case 235: name = "CHARLES Marshall"; break;
                        case 236: name = "RANDY Billiot"; break;
                        case 237: name = "CARL Whorton"; break;
                        case 238: name = "ALAN Cooksey"; break;
                        case 239: name = "RALPH Mayers"; break;
                        case 240: name = "JOHNNY Westers"; break;
                        case 241: name = "STEVEN Melnick"; break;
                        case 242: name = "NORMAN Hagans"; break;
                        case 243: name = "JEREMY Paquin"; break;
                        case 244: name = "EDWARD Ashton"; break;
                        case 245: name = "CRAIG Bristow"; break;
                        case 246: name = "STEVEN Scoville"; break;
                        case 247: name = "EARL Graybill"; break;
                        case 248: name = "WAYNE Slack"; break;
                        case 249: name = "PHILIP Brazil"; break;
                        case 250: name = "GLENN Vogt"; break;
                        case 251: name = "RONALD Fant"; break;
                        case 252: name = "ERIC Cadena"; break;
                        case 253: name = "RYAN Stein"; break;
                        case 254: name = "ALAN Pieper"; break;
                        case 255: name = "BILLY Briseno"; break;
                        case 256: name = "BENJAMIN Cabral"; break;
                        case 257: name = "RAYMOND Neff"; break;
                        case 258: name = "JOHN Dean"; break;
                        case 259: name = "PHILLIP Boswell"; break;
                        case 260: name = "MARVIN Safford"; break;
                        case 261: name = "GLENN Victor"; break;
                        case 262: name = "SAMUEL Kay"; break;
                        case 263: name = "JEFFREY Mcginn"; break;
                        case 264: name = "VINCENT Rae"; break;
                        case 265: name = "NICHOLAS Howard"; break;
                        case 266: name = "CARLOS Lenard"; break;
                        case 267: name = "JEREMY Mayorga"; break;
                        case 268: name = "NATHAN Starr"; break;
                        case 269: name = "ANTHONY Burcham"; break;
                        case 270: name = "BOBBY Houle"; break;
                        case 271: name = "ALDO Livigni"; break;
                        case 272: name = "FERDINAND Rupnick"; break;
                        case 273: name = "SYDNEY Piersaul"; break;
                        case 274: name = "WYATT Mihalkov"; break;
                        case 275: name = "ELMO Shomer"; break;
                        case 276: name = "VALENTIN Annonio"; break;
                        case 277: name = "EMILE Seeberger"; break;
                        case 278: name = "JAMAR Gallwas"; break;
                        case 279: name = "THAD Guinnip"; break;
                        case 280: name = "ROYAL Stockett"; break;
                        case 281: name = "KAREEM Miravalle"; break;
                        case 282: name = "LEOPOLDO Lejune"; break;
                        case 283: name = "ISIAH Muffett"; break;
                        case 284: name = "MARQUIS Posa"; break;
                        case 285: name = "CHANCE Stinemetz"; break;
                        case 286: name = "SYDNEY Boulting"; break;
                        case 287: name = "ISIAH Fugo"; break;
                        case 288: name = "FERDINAND Segoviano"; break;
                        case 289: name = "WYATT Piechoski"; break;
                        case 290: name = "ARON Bertaina"; break;
                        case 291: name = "ROYAL Ayoob"; break;
                        case 292: name = "ROYAL Conole"; break;
                        case 293: name = "KAREEM Tasto"; break;
                        case 294: name = "ROYAL Hatstat"; break;
                        case 295: name = "JAMAR Romanini"; break;
                        case 296: name = "ARNULFO Montoney"; break;
                        case 297: name = "FERDINAND Moccasin"; break;
                        case 298: name = "JAMAR Litzsinger"; break;
                        case 299: name = "THAD Vanlith"; break;
                        // The last case. Raising the upper bound of Next without adding cases
                        // would leave some draws with an empty name, and name[0] would then throw.
                        case 300: name = "LUCIEN Tenhauer"; break;
                    }
                    // Ends case 1; the inner switch has already set name.
                    break;
                // Cases 0 and 2 leave name empty. Reaching them would make name[0] in the return
                // throw IndexOutOfRangeException.
                case 0:
                    break;
                case 2:
                    break;
            }

            // name[0] is a char, and a char plus a string concatenates as text. The result is the
            // initial followed by the substring from the last space onward, space included.
            // Example: case 1 gives 'F' + " Vesely" = "F Vesely". LastIndexOf keeps only the final
            // word if an entry ever held more than one space. An entry with no space gives -1, and
            // Substring(-1) throws.
            return name[0] + name.Substring(name.LastIndexOf(" "));
        }
    }
}
