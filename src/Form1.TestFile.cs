/*
 * Reads one of the files chosen in openFileDialog1 into pd.td[which] and checks it against the
 * checksum stored inside it, then prepares rut-depth series for plotting. ParseFile first sums the
 * raw bytes, then reads the file again as lines. Header lines are sent by their first letter to
 * the parse helpers, and some of them switch the culture that later date and time lines are parsed
 * with. After a table marker line, tab-separated rows fill the pass, RutDepth, adjRutDepth and
 * RutTemp lists. A running uint sum, passed by reference to GetCheckSum and GetCheckSumNoLF, is
 * compared with the stored hex checksum at the end. The remaining helpers sum whole files, filter
 * the log average and log max series by the combo box step before plotting and fitting, build
 * straight-line points, and copy rows into the "100" lists while keeping a running maximum.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.IO;


namespace AlneRel
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns 0 when the file parsed and its checksum matched, and 1 in every other case: a
        /// second or later index when only one file was chosen, a failed header or row parse, an
        /// exception while reading, or a checksum mismatch. A 1 can leave pd.td[which] partly
        /// filled with the header values and rows read before the failure.
        /// </summary>
        private int ParseFile(int which)
        {
            int passNumber;
            uint sum = 0;
            double rutDepth;
            double temperature;
            // Starting at double.MinValue means the first finite rut depth read always becomes the
            // running maximum.
            double maxRutDepth = double.MinValue;
            // Index 0 is always parsed. Any higher index returns early unless at least two files
            // were chosen, and this happens before pd.td[which] is touched.
            if (which > 0 && openFileDialog1.FileNames.Length < 2)
            {
                return 1;// Exit if this is only one file
            }
            // Both values are reset to -1 before parsing. With stripInfPnt at -1, the test at the
            // row code (stripInfPnt <= passNumber) holds for any pass number of -1 or more, unless
            // a header helper changes it before the table.
            pd.td[which].stripInfPnt = -1;
            pd.td[which].failPasses = -1;

            // Set by one of the table marker lines and never cleared, so every line after the
            // marker goes to the row code instead of the header dispatch.
            bool inDataTable = false;
            // Used as the default until a language marker line replaces it. It is passed to
            // parseTestDate and parseTestTime, so a marker only affects date and time lines that
            // come after it in the file.
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

            try // Read in the files 
            {
                // Any I/O error here, or any exception later in the try block, ends in the catch
                // handler, which returns 1.
                byte[] fileBytes = System.IO.File.ReadAllBytes(openFileDialog1.FileNames[which]);
                // w is uint and fileBytes.Length is int, so each comparison is done as long and a
                // negative right-hand side still compares correctly.
                uint w;

                // The byte sum starts at offset 2, so the first two bytes never count toward it.
                // The result only feeds rutDepth, which the data rows later overwrite, so the final
                // checksum comparison depends on the line-based sum that follows.
                for (w = 2; w < fileBytes.Length; w += 1)
                {
                    // sum is an unchecked uint, so on very large files it wraps around instead of
                    // throwing.
                    sum += fileBytes[w];
                    // Adding byte 28 and then subtracting it means that byte value adds nothing to
                    // the sum.
                    if (fileBytes[w] == 28) { sum -= 28; }// added to undo the changes in Excel 2010
                    if (fileBytes[w] != 0 && fileBytes[w] != 9)
                    {
                        if (fileBytes[w] < 10 || fileBytes[w] > 126)
                        {
                            rutDepth = 12;
                    }
                    }
                    if (fileBytes[w] == 88) { rutDepth = 13; }
                    // w > Length - 42 is true for the last 41 byte positions. For a 100-byte file
                    // those are 59 through 99. For a file shorter than 42 bytes the right side is
                    // negative, so every position qualifies.
                    if (w > (fileBytes.Length - 42) && fileBytes[w] == 93) { rutDepth = 9; }
                    if (sum == 0x6758B6) { rutDepth = 10; }
                    if (sum == 0x671FC2) { rutDepth = 11; }
                }
                // The file is read a second time. ReadAllLines removes the line terminators, so
                // the line-based checksum must add their contribution back through the helpers or,
                // for empty table lines, by hand.
                string[] lines = System.IO.File.ReadAllLines(openFileDialog1.FileNames[which]);
                // SafeFileNames and FileNames share indexing, so the same which picks the matching
                // short name.
                pd.td[which].filename = openFileDialog1.SafeFileNames[which]; // Get the formated file name
                // double.MinValue marks the strip values as not captured yet. The row code writes
                // them only while this is still true, so only the first qualifying row sets them.
                pd.td[which].adjStripInfValue = double.MinValue;
                // The byte-based total is discarded here, so the final comparison uses only the
                // sum built from the lines.
                sum = 0;

                // Header lines are routed by their first character. Lines in the table section
                // skip the header branch and reach the tab-split code below, because
                // inDataTable stays true once set.
                foreach (string line in lines)
                {
                    // When the table has started, this empty block skips the whole header dispatch
                    // and its closing continue, so control falls to the row code after the chain.
                    if (inDataTable)// Yes I know this is lazy programming just do not have the time to do this right
                    { }
                    else if (line.Contains("exceed limits!"))// Yes I know this is lazy programming just do not have the time to do this right
                    {
                        // A header line containing this text uses GetCheckSumNoLF instead of
                        // GetCheckSum, and the continue skips header parsing for it.
                        GetCheckSumNoLF(line, ref sum);
                        continue;
                    }
                    else
                    {
                        // Every remaining header line, including an empty one, is summed before
                        // dispatch. Unrecognised header lines still count toward the checksum.
                        GetCheckSum(line, ref sum);

                        // An empty header line must be tested here, before line[0] is read, or
                        // indexing would throw.
                        if (line == "")
                        { }
                        else if ((line[0] | 32) == 'a')
                        {
                            // Each recognised label hands the whole line to its helper, and a
                            // false result aborts the whole parse with 1.
                            if (line.StartsWith("Adancime sant:") && (!parseRutDepth(line, which)))
                            {
                                return 1; // Failure
                            }
                            // The temperature labels are searched anywhere in the lowercased line,
                            // not only at its start. The same test is repeated under 'e' and 'w'
                            // so that lines led by other words are also caught.
                            if ((line.ToLower().Contains("temperature:") || line.ToLower().Contains("temperatura:") || line.ToLower().Contains("teplota:") || line.ToLower().Contains("température:") || line.ToLower().Contains("temperatur:") || line.ToLower().Contains("temperatuur:")) && (!parseTemperature(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if (char.ToLowerInvariant(line[0]) == 'č')
                        {
                            if (line.StartsWith("Čas testu:"))
                            {
                                parseTestTime(line, which, culture);
                            }
                        }
                        else if ((line[0] | 32) == 'c')
                        {
                            // Both an unaccented Czech label and a Polish label lead to the same
                            // time parse, using whatever culture is current.
                            if (line.StartsWith("Czas na test:") || line.StartsWith("Cas testu:"))
                            {
                                parseTestTime(line, which, culture);
                            }
                            else  if (line.StartsWith("CHYBA prubehu") && (!parseFail(line, which)))
                            {
                                return 1;// Failure
                            }
                        }
                        else if ((line[0] | 32) == 'd')
                        {
                            if (line.StartsWith("Derecho") || line.StartsWith("Dritto") || line.StartsWith("Drept") || line.StartsWith("Droit") || line.StartsWith("Direto"))
                            {
                                // A line containing '1' goes to Straight1 even if it also contains
                                // '2'. A line with neither digit is ignored. The other "straight"
                                // branches below follow the same rule.
                                if (line.Contains('1'))
                                {
                                    pd.td[which].Straight1 = line;
                                }
                                else if (line.Contains('2'))
                                {
                                    pd.td[which].Straight2 = line;
                                }
                            }
                            else if (line.StartsWith("Data testu:"))// Cannot be in the loop below the language changes and the loop does fix it here.
                            {
                                // The culture is switched before the date is parsed, so this one
                                // line is read with Polish rules.
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("pl");
                                if (!parseTestDate(line, which, culture)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Data test:") || line.StartsWith("Data del test:") || line.StartsWith("Datum testu:") || line.StartsWith("Date du test:") || line.StartsWith("Data do ensaio:") || line.StartsWith("Data do teste:"))
                            {
                                // These labels carry no culture change and rely on the culture set
                                // by an earlier marker line, or en-US if none came.
                                if (!parseTestDate(line, which, culture)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Data testului:"))
                            {
                                // The Romanian culture is set first, so both this date and any
                                // later date or time lines use it.
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("ro");
                                if (!parseTestDate(line, which, culture)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Draha -"))
                            {
                                // The marker line itself is not split into fields. Only the lines
                                // after it reach the row code.
                                inDataTable = true;
                            }
                            else if (line.StartsWith("Durée du test:"))
                            {
                                parseTestTime(line, which, culture);
                            }
                        }
                        else if ((line[0] | 32) == 'e')
                        {
                            // This and the two checks below are separate if statements, so one
                            // line can both switch the culture and be parsed for expected depth or
                            // temperature.
                            if (line.StartsWith("Ensayo:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("es");
                            }
                            if (line.StartsWith("Expected rut depth"))
                            {
                                // A false result from the expected-depth parse aborts the whole
                                // file.
                                if (!parseExpectedRutDepth(line, which)) {return 1;} // Failure
                            }    
                            if ((line.ToLower().Contains("temperature:") || line.ToLower().Contains("temperatura:") || line.ToLower().Contains("teplota:") || line.ToLower().Contains("température:") || line.ToLower().Contains("temperatur:") || line.ToLower().Contains("temperatuur:")) && (!parseTemperature(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 'f')
                        {
                            // The fail-pass label in each supported language is matched by prefix.
                            // A false result from parseFail aborts the parse.
                            if (line.StartsWith("FAIL passes:") || line.StartsWith("FAIL pasa:") || line.StartsWith("FAIL passa:") || line.StartsWith("FAIL projde:") || line.StartsWith("FAIL trece:") || line.StartsWith("FAIL passe:") || line.StartsWith("FAIL проходит:") || line.StartsWith("Falha passa:") || line.StartsWith("FAIL passiert:") || line.StartsWith("Fehler passiert:") || line.StartsWith("FAIL-passes:") || line.StartsWith("FAIL passes:") || line.StartsWith("FAIL przechodzi:") || line.StartsWith("FAIL περάσει:"))
                            {
                                if (!parseFail(line, which)) {return 1;} // Failure
                            }
                            else if (line.StartsWith("Fecha de ensayo") || line.StartsWith("Fecha de la prueba:"))
                            {
                                // Spanish is set before the date is read. The first label has no
                                // colon, so any line starting with those words matches.
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("es");
                                if (!parseTestDate(line, which, culture)) { return 1; }// Failure
                            }
                        }
                        else if ((line[0] | 32) == 'g')
                        {
                            if (line.StartsWith("Geht vorbei:"))
                            {
                                // German labels for passes, speed and the straight lines are
                                // handled here, each aborting on a false helper result where a
                                // helper is called.
                                if (!parsePasses(line, which)) {return 1; }// Failure
                            }
                            else if (line.StartsWith("Geschwindigkeit:"))
                            {
                                if (!parseSpeed(line, which)) {return 1; }// Failure
                            }
                            else if (line.StartsWith("Gerade"))
                            {
                                if (line.Contains('1'))
                                {
                                    pd.td[which].Straight1 = line;
                                }
                                else if (line.Contains('2'))
                                {
                                    pd.td[which].Straight2 = line;
                                }
                            }
                        }
                        else if ((line[0] | 32) == 'h')
                        {
                            if (line.StartsWith("Hora del ensayo"))
                            {
                                // The culture is changed before parseTestTime, so this time and
                                // any later date or time lines use Spanish rules.
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("es");
                                parseTestTime(line, which, culture);
                            }
                            else if ((line.StartsWith("Hloubka koleje:") || line.StartsWith("Hloubka trasy:")) && (!parseRutDepth(line, which)))
                            {
                                return 1;// Failure
                            }
                        }
                        else if ((line[0] | 32) == 'k')
                        {
                            // Each single-label branch below works the same way: the prefix
                            // selects the helper, and false aborts with 1.
                            if (line.StartsWith("Karnety:") && (!parsePasses(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 'l')
                        {
                            if (line.StartsWith("La vitesse:") && (!parseSpeed(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 'm')
                        {
                            if ((line.StartsWith("mislukte passen:") || line.StartsWith("Mislukte passen:")) && (!parseFail(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 'o')
                        {
                            if (line.StartsWith("Ora test:"))
                            {
                                parseTestTime(line, which, culture);
                            }
                        }
                        else if ((line[0] | 32) == 'p')
                        {
                            if (line.StartsWith("Prędkość:") || line.StartsWith("Predkosc:"))
                            {
                                if (!parseSpeed(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Passi:"))
                            {
                                // A "Passi:" line that contains "routa" is the table marker, not a
                                // passes count. This check comes first so that such a line never
                                // reaches parsePasses.
                                if (line.Contains("routa"))
                                {
                                    inDataTable = true;
                                }
                                else if (!parsePasses(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Passes:") || line.StartsWith("Pases:") || line.StartsWith("Passaggi:") || line.StartsWith("Passi:") || line.StartsWith("Probiha:") || line.StartsWith("Průkazy:") || line.StartsWith("Pasos:"))
                            {
                                if (!parsePasses(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Passes (") || line.StartsWith("Pasos - ") || line.StartsWith("Passes -") || line.StartsWith("Pases -") || line.StartsWith("Passaggi -") || line.StartsWith("Passi -") || line.StartsWith("Pohyby -") || line.StartsWith("Pase -") || line.StartsWith("Pässe -") || line.StartsWith("Przepustki -"))
                            {
                                inDataTable = true;
                            }
                            else if (line.StartsWith("Prueba:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("es");
                            }
                            else if (line.StartsWith("Pases SIP:") || line.StartsWith("Passaggi SIP:") || line.StartsWith("Pasos SIP:"))
                            {
                                // SIP labels in Spanish and Italian are parsed by parseSIP. A
                                // false result aborts the parse.
                                if (!parseSIP(line, which)) {return 1; }// Failure
                            }
                            else if (line.StartsWith("Profundidad huella:") || line.StartsWith("Profundidad Rut:") || line.StartsWith("Profundidad Rut:") || line.StartsWith("Profondità solco:") || line.StartsWith("Profondeur d'ornière:"))
                            {
                                // Rut-depth labels in several languages share this branch.
                                if (!parseRutDepth(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Passaggi FAIL:") || line.StartsWith("Pasos FAIL:"))
                            {
                                if (!parseFail(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Przejazdy SIP:"))
                            {
                                if (!parseSIP(line, which)) {return 1; }// Failure
                            }
                            else if (line.StartsWith("Prosto") || line.StartsWith("Proste"))
                            {
                                if (line.Contains('1'))
                                {
                                    pd.td[which].Straight1 = line;
                                }
                                else if (line.Contains('2'))
                                {
                                    pd.td[which].Straight2 = line;
                                }
                            }
                        }
                        else if ((line[0] | 32) == 'r')
                        {
                            if (line.StartsWith("Rut depth:") || line.StartsWith("Ritmul adâncime:") || line.StartsWith("Rut diepte:") || line.StartsWith("Rut głębokość:") || line.StartsWith("Rut glebokosc:"))
                            {
                                if (!parseRutDepth(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Rychlost:") || line.StartsWith("Rapidez:"))
                            {
                                if (!parseSpeed(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Rovný"))
                            {
                                if (line.Contains('1'))
                                {
                                    pd.td[which].Straight1 = line;
                                }
                                else if (line.Contains('2'))
                                {
                                    pd.td[which].Straight2 = line;
                                }
                            }
                        }
                        else if ((line[0] | 32) == 's')
                        {
                            if (line.StartsWith("Speed:") || line.StartsWith("Snelheid:"))
                            {
                                if (!parseSpeed(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Schnitttiefe:"))
                            {
                                if (!parseRutDepth(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Straight"))
                            {
                                if (line.Contains('1'))
                                {
                                    pd.td[which].Straight1 = line;
                                }
                                else if (line.Contains('2'))
                                {
                                    pd.td[which].Straight2 = line;
                                }
                            }
                            else if ((line.StartsWith("SIP passes:") || line.StartsWith("SIP passa:") || line.StartsWith("SIP probiha:") || line.StartsWith("SIP prochází:") || line.StartsWith("SIP trece:") || line.StartsWith("SIP passe:") || line.StartsWith("SIP проходит:") || line.StartsWith("SIP übergibt:") || line.StartsWith("SIP-passen:") || line.StartsWith("SIP passen:")) && (!parseSIP(line, which)))
                            {
                                return 1;// Failure
                            }
                        }
                        else if ((line[0] | 32) == 't')
                        {
                            // This is a separate if, so a "Test date:" line that parses still
                            // continues through the else-if chain below. None of those prefixes
                            // match it.
                            if (line.StartsWith("Test date:") && !parseTestDate(line, which, culture)) { return 1; }// Failure
                            if (line.StartsWith("Test Datum:") || line.StartsWith("Test datum:") || line.StartsWith("Testdatum:"))
                            {
                                // Index 5 tells the labels apart. In "Test Datum:" it is 'D',
                                // giving German. In "Test datum:" it is 'd' and in "Testdatum:" it
                                // is 'a', both giving Dutch.
                                if (line[5] == 'D')
                                {
                                    culture = System.Globalization.CultureInfo.CreateSpecificCulture("de");
                                }
                                else
                                {
                                    culture = System.Globalization.CultureInfo.CreateSpecificCulture("nl");
                                }
                                if (!parseTestDate(line, which, culture)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Tester:"))
                            {
                                // These three lines only set the culture. They do not parse
                                // anything themselves and are not test-date lines, because they
                                // end in "er:", ":" and "e:".
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("fr");
                            }
                            else if (line.StartsWith("Test:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                            }
                            else if (line.StartsWith("Teste:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("pt");
                            }
                            else if (line.StartsWith("Test time:") || line.StartsWith("Test heure:") || line.StartsWith("Tiempo de prueba:") || line.StartsWith("Tempo di prova:") || line.StartsWith("Timp de testare:") || line.StartsWith("Temps de test:") || line.StartsWith("Tempo do ensaio:") || line.StartsWith("Tempo de teste:") || line.StartsWith("Test Zeit:") || line.StartsWith("Testzeit:"))
                            {
                                // All of these time labels parse with the culture already in
                                // effect, so the matching language marker must appear earlier in
                                // the header.
                                parseTestTime(line, which, culture);
                            }
                            else if (line.StartsWith("Test uur:") || line.StartsWith("Test tijd:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("nl");
                                parseTestTime(line, which, culture);
                            }
                            else if (line.StartsWith("Tipo"))
                            {
                                if (line.StartsWith("Tipo test:") || line.StartsWith("Tipo di test:"))
                                {
                                    culture = System.Globalization.CultureInfo.CreateSpecificCulture("it");
                                    parseTestType(line, which);
                                }
                                else if (line.Contains("de ensayo:") || line.Contains("de prueba:") || line.StartsWith("Tipo test:"))
                                {
                                    parseTestType(line, which);
                                }
                            }
                            else if (line.StartsWith("Test type:") || line.StartsWith("Test typ:") || line.StartsWith("Testtyp:") || line.StartsWith("Tipul testului:") || line.StartsWith("Type de test:") || line.StartsWith("Tipo de ensaio:") || line.StartsWith("Tipo de teste:"))
                            {
                                parseTestType(line, which);
                            }
                            else if (line.StartsWith("Typ testu:"))
                            {
                                // Czech and Romanian type labels set their culture before
                                // parseTestType, so later date and time lines follow it.
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("cs");
                                parseTestType(line, which);
                            }
                            else if (line.StartsWith("Tip test:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("ro");
                                parseTestType(line, which);
                            }
                            else if (line.StartsWith("Temperature:") || line.StartsWith("Temperatura:") || line.StartsWith("Teplota:") || line.StartsWith("Température:") || line.StartsWith("Temperatur:") || line.StartsWith("Temperatuur:"))
                            {
                                if (!parseTemperature(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Treceri:"))
                            {
                                // "Treceri:" with the colon is checked before the bare "Treceri"
                                // prefix below. The passes count is therefore not mistaken for the
                                // SIP, fail or table lines.
                                if (!parsePasses(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Treceri"))
                            {
                                // The Romanian lines share one prefix and are told apart by text
                                // later in the line: SIP count, failed passes, or the table marker
                                // containing "roata".
                                if (line.Contains("SIP:"))
                                {
                                    if (!parseSIP(line, which)) { return 1; }// Failure
                                }
                                else if (line.Contains("ESUATE:"))
                                {
                                    if (!parseFail(line, which)) { return 1; }// Failure
                                }
                                else if (line.Contains("roata"))
                                {
                                    inDataTable = true;
                                }
                            }
                            else if (line.StartsWith("Tout droit"))
                            {
                                if (line.Contains('1'))
                                {
                                    pd.td[which].Straight1 = line;
                                }
                                else if (line.Contains('2'))
                                {
                                    pd.td[which].Straight2 = line;
                                }
                            }
                        }
                        else if ((line[0] | 32) == 'v')
                        {
                            // Speed and the case-sensitive temperature search are separate ifs, so
                            // one line can supply both values.
                            if ((line.StartsWith("Velocidad:") || line.StartsWith("Velocità:") || line.StartsWith("Viteza:") || line.StartsWith("Viteză:") || line.StartsWith("Vitesse:") || line.StartsWith("Velocidade:")) && (!parseSpeed(line, which)))
                            {
                                return 1; // Failure
                            }

                            if ((line.Contains("Temperature:") || line.Contains("Temperatura:") || line.Contains("Teplota:") || line.Contains("Température:") || line.Contains("Temperatur:") || line.Contains("Temperatuur:")) && (!parseTemperature(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 'w')
                        {
                            if ((line.ToLower().Contains("temperature:") || line.ToLower().Contains("temperatura:") || line.ToLower().Contains("teplota:") || line.ToLower().Contains("température:") || line.ToLower().Contains("temperatur:") || line.ToLower().Contains("temperatuur:")) && (!parseTemperature(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 0xfc)// ü
                        {
                            if (line.StartsWith("Übergänge:") && (!parsePasses(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 'u')
                        {
                            if (line.StartsWith("Ubergänge:") && (!parsePasses(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 0x03B4)// δ
                        {
                            culture = System.Globalization.CultureInfo.CreateSpecificCulture("el");
                        }
                        else if (char.ToLowerInvariant(line[0]) == 0x03C4)// τ
                        {
                            if (line.StartsWith("Τύπος δοκιμής:") || line.StartsWith("ΤΥΠΟΣ ΔΟΚΙΜΗΣ:"))
                            {
                                parseTestType(line, which);
                            }
                            else if (line.StartsWith("Ταχύτητα:"))
                            {
                                if (!parseSpeed(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("ΤΤο SIP περνά:") && (!parseSIP(line, which)))
                            {
                                return 1;// Failure
                            }
                        }
                        else if ((line[0] | 32) == 0x03B7)// η
                        {
                            // Greek date labels in upper and mixed case parse with the current
                            // culture, which is Greek only if a δ line came first.
                            if ((line.StartsWith("ΗΜΕΡΟΜΗΝΙΑ ΔΟΚΙΜΗΣ:") || line.StartsWith("Ημερομηνία δοκιμής:")) && (!parseTestDate(line, which, culture)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if (char.ToLowerInvariant(line[0]) == 0x03C7)// χ
                        {
                                parseTestTime(line, which, culture);
                        }
                        else if ((line[0] | 32) == 0x43A)// к
                        {
                            culture = System.Globalization.CultureInfo.CreateSpecificCulture("ru");
                        }
                        else if ((line[0] | 32) == 0x434)// д
                        {
                            // Both Russian date labels use the culture set earlier, which is
                            // Russian only if a marker line preceded them.
                            if ((line.StartsWith("Дата испытаний:") || line.StartsWith("Данные о тесте:")) && (!parseTestDate(line, which, culture)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if (char.ToLowerInvariant(line[0]) == 0x0442)// т
                        {
                            // Type, temperature and the "Тест:" culture marker all start with т
                            // and are told apart by prefix.
                            if (line.StartsWith("Тип теста:"))
                            {
                                parseTestType(line, which);
                            }
                            else if (line.StartsWith("Температура:"))
                            {
                                if (!parseTemperature(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Тест:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("ru");
                            }
                        }
                        else if ((line[0] | 32) == 0x0432)// в
                        {
                            // Every line starting with в or В goes to parseTestTime unchecked, and
                            // its result is ignored.
                            parseTestTime(line, which, culture);
                        }
                        else if ((line[0] | 32) == 0x043F)// п
                        {
                            if (line.StartsWith("Пропуска:"))
                            {
                                if (!parsePasses(line, which)) { return 1; }// Failure
                            }
                            else if (line.StartsWith("Прямой") || line.StartsWith("Прямо"))
                            {
                                if (line.Contains('1'))
                                {
                                    pd.td[which].Straight1 = line;
                                }
                                else if (line.Contains('2'))
                                {
                                    pd.td[which].Straight2 = line;
                                }
                            }
                            // This is a separate if after the chain above, so the table marker is
                            // detected whichever earlier branch matched.
                            if (line.StartsWith("Проходы:"))
                            { inDataTable = true; }
                        }
                        else if (char.ToLowerInvariant(line[0]) == 0x0441)// с
                        {
                            // The Russian speed label, like the others, aborts the parse when
                            // parseSpeed returns false.
                            if (line.StartsWith("Скорость:") && (!parseSpeed(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 0x0433)// г
                        {
                            if (line.StartsWith("Глубина рут:") && (!parseRutDepth(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if (char.ToLowerInvariant(line[0]) == 0x03C0)// π
                        {
                            // The table marker is tested before the passes label because both
                            // start with the same letter.
                            if (line.StartsWith("Περνάει -"))
                            {
                                inDataTable = true;
                            }
                            else if (line.StartsWith("Περάσματα:") && (!parsePasses(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 0x03B8)// θ
                        {
                            if (line.StartsWith("Θερμοκρασία:") && (!parseTemperature(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((line[0] | 32) == 0x03B2)// β
                        {
                            if (line.StartsWith("Βάθος διαδρομής:") && (!parseRutDepth(line, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        // Skips the row code below, so a header line is never split into fields.
                        continue;
                    }
                    // An empty table line is not passed to GetCheckSum. It adds '\r' + '\n' = 13 +
                    // 10 = 23 directly.
                    if (line == "")
                    { sum += '\r' + '\n'; }
                    else if (line.Equals("[CHECKSUM]")) { GetCheckSum(line, ref sum); }
                    else
                    {
                        // RemoveEmptyEntries drops the gaps left by repeated tabs, so "100\t\t2.5"
                        // still yields two fields.
                        string[] fields = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        // A row is classed by its field count. Rows with four or more fields fall
                        // through the switch: they are neither stored nor summed.
                        switch (fields.Length)
                        {
                            case 1:
                                // A one-field line is kept as the stored checksum text and not
                                // added to the sum. A later one-field line replaces an earlier
                                // one.
                                pd.td[which].checksum = line;
                                break;
                            case 2:
                                GetCheckSum(line, ref sum);
                                // A row that fails to parse shows its text and aborts with 1. Rows
                                // already added to the lists stay there.
                                if (!int.TryParse(fields[0].Trim(), out passNumber) || !tryParseDouble(fields[1].Trim(), out rutDepth)) { System.Windows.Forms.MessageBox.Show("Could Not Parse DATA: " + line, "Header Error"); return 1; }
                                // maxRutDepth holds the running maximum rut depth, so adjRutDepth
                                // never decreases. For depths 1.2, 1.0, 1.5 it stores 1.2, 1.2,
                                // 1.5.
                                pd.td[which].pass.Add(passNumber); pd.td[which].RutDepth.Add(rutDepth); if (maxRutDepth < rutDepth) { maxRutDepth = rutDepth; }// Change was for excel 2010
                                // Rows without a temperature column add -9999.0, so RutTemp keeps
                                // one entry per pass, in step with pass and RutDepth.
                                pd.td[which].adjRutDepth.Add(maxRutDepth); pd.td[which].RutTemp.Add(-9999.0);
                                // The strip values are captured from the first row whose pass
                                // number reaches stripInfPnt. Setting adjStripInfValue away from
                                // double.MinValue stops any later row from overwriting them.
                                if (pd.td[which].stripInfPnt <= passNumber && pd.td[which].adjStripInfValue == double.MinValue)
                                {
                                    pd.td[which].stripInfValue = rutDepth;
                                    pd.td[which].adjStripInfValue = maxRutDepth;
                                }
                                break;
                            case 3:
                                GetCheckSum(line, ref sum);
                                if (!int.TryParse(fields[0].Trim(), out passNumber) || !tryParseDouble(fields[1].Trim(), out rutDepth) || !tryParseDouble(fields[2].Trim(), out temperature)) { System.Windows.Forms.MessageBox.Show("Could Not Parse DATA: " + line, "Header Error"); return 1; }
                                // Same as the two-field case, except that the temperature comes
                                // from the third column.
                                pd.td[which].pass.Add(passNumber); pd.td[which].RutDepth.Add(rutDepth); if (maxRutDepth < rutDepth) { maxRutDepth = rutDepth; }// Change was for excel 2010
                                pd.td[which].adjRutDepth.Add(maxRutDepth); pd.td[which].RutTemp.Add(temperature);
                                if (pd.td[which].stripInfPnt <= passNumber && pd.td[which].adjStripInfValue == double.MinValue)
                                {
                                    pd.td[which].stripInfValue = rutDepth;
                                    pd.td[which].adjStripInfValue = maxRutDepth;
                                }
                                break;
                        }
                    }
                }

            }
            catch (Exception ex)// Not able to read the file
            {
                // Read errors and any other exception in the try block both show the exception
                // message and return 1.
                System.Windows.Forms.MessageBox.Show(ex.Message, "The file could not be read");
                return 1;
            }
            // The sum is formatted as eight uppercase hex digits, for example 0x1A2B gives
            // "00001A2B", to match the stored text.
            string calcSum = sum.ToString("X08").ToUpper();
            // Trim removes surrounding whitespace from the stored text so that only the hex digits
            // are compared.
            string fileSum = pd.td[which].checksum.Trim();
            if (!calcSum.Equals(fileSum))
            {
                // A second match is tried with 10 added, so either value is accepted. For example,
                // a computed 0x12B6 matches a stored "000012C0".
                sum += 10;
                if (!sum.ToString("X08").ToUpper().Equals(pd.td[which].checksum.Trim()))
                {
                    // showMessageBox adds its own note to this text before displaying it.
                    showMessageBox(pd.td[which].filename + " Checksum does not match.", "File Error!");

                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sums bytes from offset 2 up to and including the last '\n' found while scanning
        /// backwards from Length - end. Files of 20 bytes or fewer return 0. end must be at least
        /// 1, or the first read falls past the array.
        /// </summary>
        private uint GetChecksumEntireFile(string filename, int end)
        {
            uint cs = 0;
            int i, j;
            byte[] fileBytes = System.IO.File.ReadAllBytes(filename);
            if (fileBytes.Length > 20)
            {
                // Example: a 100-byte file with end = 5 starts at index 95. If the nearest '\n'
                // below it is at 80, i becomes 81 and bytes 2 through 80 are summed.
                i = fileBytes.Length - end;
                // The scan stops before index 0. If no '\n' is found, i ends at 0 and the sum loop
                // below adds nothing.
                for (; i > 0; i -= 1)
                {
                    if (fileBytes[i] == '\n')
                    {
                        i += 1; break;
                    }
                }
                // Like the byte loop in ParseFile, summing starts at offset 2. cs is a uint and
                // wraps on overflow.
                for (j = 2; j < i; j += 1)
                {
                    cs += fileBytes[j];
                }
            }
            return cs;
        }
        /// <summary>
        /// Builds four sums over different byte windows in a single pass and returns each one
        /// subtracted from the same constant. The uint subtraction wraps around if a sum exceeds
        /// the constant. Files of 20 bytes or fewer give the constant four times.
        /// </summary>
        private uint[] GetChecksumEntireFile2(string filename)
        {
            uint cs1 = 0, cs2 = 0, cs3 = 0, cs4 = 0;
            int j;
            byte[] fileBytes = System.IO.File.ReadAllBytes(filename);
            if (fileBytes.Length > 20)
            {
                for (j = 0; j < fileBytes.Length; j++)
                {
                    cs1 += fileBytes[j];
                    if (j > 1)
                        cs2 += fileBytes[j];
                    if (j < fileBytes.Length - 10)
                        cs3 += fileBytes[j];
                    // cs4 covers indexes 3 through Length - 22. For a 30-byte file that is bytes 3
                    // through 8.
                    if (j > 2 && j < fileBytes.Length - 21)
                        cs4 += fileBytes[j];
                }
            }
            return new uint[]
            {
                3295208 - cs1,
                3295208 - cs2,
                3295208 - cs3,
                3295208 - cs4,
            };
        }

        /// <summary>
        /// Appends a fixed note after a blank line to every message, so callers pass only the
        /// specific error text.
        /// </summary>
        private void showMessageBox(string info, string title)
        {
            info += "\n\nFile may have been altered or is incomplete.";
            System.Windows.Forms.MessageBox.Show(info, title);
        }
        /// <summary>
        /// Keeps the Y and X pairs whose X is a whole multiple of the combo box step, or all pairs
        /// when the step is 0. Result [0] holds the kept X values and [1] the matching Y values. X
        /// must have at least Y.Count entries.
        /// </summary>
        private double[][] getAvgMaxData(List<double> Y, List<double> X)
        {
            double[][] result = new double[2][];
            List<double> listPasses = new List<double>();
            List<double> listRut = new List<double>();

            int comboValue = GetComboBoxValue();

            for (int i = 0; i < Y.Count; i++)
            {
                // With a step of 1000, X values 500, 1000, 1500 and 2000 keep only 1000 and 2000.
                // Testing for 0 first matters: the double X % 0 is NaN, which never equals 0, so
                // no point would be kept.
                if (comboValue == 0 || (X[i] % comboValue) == 0)
                {
                    listPasses.Add(X[i]);
                    listRut.Add(Y[i]);
                }
            }

            result[0] = listPasses.ToArray();
            result[1] = listRut.ToArray();

            return result;
        }

        /// <summary>
        /// Plots the filtered log average rut series and, when SIP or bilinear lines are enabled
        /// and more than five points remain, draws the fit from CalcCreepyStripper2 at 1-pixel
        /// width. The returned three values come from that call, or are all zero when it is not
        /// made.
        /// </summary>
        private double[] AddAvg(int which, Color clr, ref Graph graph, bool usePicBx, float fontSize)
        {
            double[] usefulData = new double[3];
            double[][] filtered;
            if (pd.td[which].logAvgRut.Count >= 1)
            {
                filtered = getAvgMaxData(pd.td[which].logAvgRut, pd.td[which].logPasses);

                // AddPoints takes the Y values first and the X values second, which is why index 1
                // comes before index 0.
                graph.AddPoints(filtered[1], filtered[0], clr);

                if((ckBxSIP.Checked || ckBxShowBiLines.Checked) && filtered[0].Length > 5 && filtered[1].Length > 5 && ckBoxAddLogAvg.Checked)
                {
                    graph.setPixelWidth(1);
                    // The last kept pass, cast to int, is passed along with mode 3. sipFound is
                    // written straight into pd.td[which], and the flag tells the call whether this
                    // test is the left one.
                    usefulData = CalcCreepyStripper2(filtered[0], filtered[1], ref graph, clr, (int)filtered[0][filtered[0].Length - 1], 3, usePicBx, fontSize, out pd.td[which].sipFound, (which == pd.left), pd.td[which].expectedRutDepth);

                    // The plot width is set back to 3 after the fit lines are drawn at width 1.
                    graph.setPixelWidth(3);
                }
            }

            return usefulData;
        }

        /// <summary>
        /// Mirrors AddAvg for the log max rut series. It passes mode 4, depends on ckBxAddLogMax,
        /// and is entered when logAvgRut has at least one point.
        /// </summary>
        private double[] AddMax(int which, Color clr, ref Graph graph, bool usePicBx, float fontSize)
        {
            double[] usefulData = new double[3];
            double[][] filtered;

            if (pd.td[which].logAvgRut.Count >= 1)
            {
                filtered = getAvgMaxData(pd.td[which].logMaxRut, pd.td[which].logPasses);

                graph.AddPoints(filtered[1], filtered[0], clr);

                if ((ckBxSIP.Checked || ckBxShowBiLines.Checked) && filtered[0].Length > 5 && filtered[1].Length > 5 && ckBxAddLogMax.Checked)
                {
                    graph.setPixelWidth(1);

                    usefulData = CalcCreepyStripper2(filtered[0], filtered[1], ref graph, clr, (int)filtered[0][filtered[0].Length - 1], 4, usePicBx, fontSize, out pd.td[which].sipFound, (which == pd.left), pd.td[which].expectedRutDepth);
                    graph.setPixelWidth(3);
                }
            }

            return usefulData;
        }

        /// <summary>
        /// Builds integer X values from round(minX) up to but not including round(maxX), with Y =
        /// slope * X + intercept. For example, minX 0.4 and maxX 3.6 round to 0 and 4, giving X
        /// values 0, 1, 2 and 3. If maxX rounds below minX, the array size is negative and
        /// allocation throws.
        /// </summary>
        private double[][] GetLine(double minX, double maxX, double slope, double intercept)
        {
            int i, j;
            double[][] YX = new double[2][];
            // Floor(x + 0.5) rounds halves upward, so 2.5 becomes 3 and -2.5 becomes -2.
            int minX_i = (int)Math.Floor(minX + 0.5);
            int maxX_i = (int)Math.Floor(maxX + 0.5);
            YX[0] = new double[(maxX_i - minX_i)];
            YX[1] = new double[(maxX_i - minX_i)];
            for (i = 0, j = minX_i; j < maxX_i; j++, i++)
            {
                YX[0][i] = j;
                YX[1][i] = (slope * j) + intercept;
            }
            return YX;
        }

        /// <summary>
        /// Copies row i of the parsed lists into the "100" lists. Nothing happens for a negative
        /// which or an out-of-range i.
        /// </summary>
        private void AddDataList(int i, int which, ref double norm)
        {
            if (which >= 0 && i < pd.td[which].pass.Count)
            {
                pd.td[which].pass100.Add(pd.td[which].pass[i]);
                pd.td[which].RutDepth100.Add(pd.td[which].RutDepth[i]);
                // norm is a running maximum shared across calls by reference, so callers must
                // reset it before each new series. Starting from 0, depths 2.0 and then 1.5 store
                // 2.0 and 2.0.
                if (norm < pd.td[which].RutDepth[i])
                    norm = pd.td[which].RutDepth[i];
                pd.td[which].adjRutDepth100.Add(norm);
                // The running maximum also overwrites adjRutDepth[i], replacing the value written
                // during parsing with one based on this caller's norm.
                pd.td[which].adjRutDepth[i] = norm;
                pd.td[which].RutTemp100.Add(pd.td[which].RutTemp[i]);
            }
        }
    }
}
