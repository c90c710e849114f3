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
        private int ParseFile(int which)
        {
            int newPoint;
            uint calecksum = 0;
            double passsd;
            double a2;
            double manusBad = double.MinValue;
            if (which > 0 && openFileDialog1.FileNames.Length < 2)
            {
                return 1;// Exit if this is only one file
            }
            pd.td[which].stripInfPnt = -1;
            pd.td[which].failPasses = -1;

            bool isNextLineToBeIgnored = false;
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

            try // Read in the files 
            {
                byte[] TCreecksum = System.IO.File.ReadAllBytes(openFileDialog1.FileNames[which]);
                uint w;

                // The byte sum starts at offset 2, so the first two bytes never count toward it.
                // The result only feeds passsd, which the data rows later overwrite, so the final
                // checksum comparison depends on the line-based sum that follows.
                for (w = 2; w < TCreecksum.Length; w += 1)
                {
                    calecksum += TCreecksum[w];
                    // A byte of 28 is added and then removed again, so it never changes the
                    // running byte sum.
                    if (TCreecksum[w] == 28) { calecksum -= 28; }// added to undo the changes in Excel 2010
                    if (TCreecksum[w] != 0 && TCreecksum[w] != 9)
                    {
                        if (TCreecksum[w] < 10 || TCreecksum[w] > 126)
                        {
                            passsd = 12;
                    }
                    }
                    if (TCreecksum[w] == 88) { passsd = 13; }
                    // This check applies only to bytes within roughly the last 42 bytes of the
                    // file. For a 1000-byte file it covers offsets 959 to 999.
                    if (w > (TCreecksum.Length - 42) && TCreecksum[w] == 93) { passsd = 9; }
                    if (calecksum == 0x6758B6) { passsd = 10; }
                    if (calecksum == 0x671FC2) { passsd = 11; }
                }
                string[] ParssdsII = System.IO.File.ReadAllLines(openFileDialog1.FileNames[which]);
                pd.td[which].filename = openFileDialog1.SafeFileNames[which]; // Get the formated file name
                pd.td[which].adjStripInfValue = double.MinValue;
                // The byte-level sum is thrown away at this point. The checksum compared at the
                // end is rebuilt line by line from the text as ReadAllLines returned it.
                calecksum = 0;

                // Header lines are routed by their first character. Lines in the table section
                // skip the header branch and reach the tab-split code below, because
                // isNextLineToBeIgnored stays true once set.
                foreach (string XII in ParssdsII)
                {
                    // After a table-heading line sets the flag, every later line, including blank
                    // ones, goes to the data handling after the if/else chain. The flag is never
                    // cleared inside this loop.
                    if (isNextLineToBeIgnored)// Yes I know this is lazy programming just do not have the time to do this right
                    { }
                    else if (XII.Contains("exceed limits!"))// Yes I know this is lazy programming just do not have the time to do this right
                    {
                        // Lines containing this warning text are summed with GetCheckSumNoLF
                        // instead of GetCheckSum, so their line-ending contribution is handled
                        // differently. They are never parsed as data.
                        GetCheckSumNoLF(XII, ref calecksum);
                        continue;
                    }
                    else
                    {
                        GetCheckSum(XII, ref calecksum);

                        // An empty header line must be tested here, before XII[0] is read, or
                        // indexing would throw.
                        if (XII == "")
                        { }
                        else if ((XII[0] | ((char)32)) == (int)'a')
                        {
                            // Each parse helper that returns false aborts the whole file with 1.
                            // Lines that only set the culture or the test time never abort.
                            if (XII.StartsWith("Adancime sant:") && (!parseRutDepth(XII, which)))
                            {
                                return 1; // Failure
                            }
                            // Matching is done on the lowercased line, so a temperature field
                            // anywhere on an 'a' line is accepted whatever its case.
                            if ((XII.ToLower().Contains("temperature:") || XII.ToLower().Contains("temperatura:") || XII.ToLower().Contains("teplota:") || XII.ToLower().Contains("température:") || XII.ToLower().Contains("temperatur:") || XII.ToLower().Contains("temperatuur:")) && (!parseTemperature(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if (char.ToLowerInvariant(XII[0]) == (int)'č')
                        {
                            if (XII.StartsWith("Čas testu:"))
                            {
                                parseTestTime(XII, which, culture);
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'c')
                        {
                            if (XII.StartsWith("Czas na test:") || XII.StartsWith("Cas testu:"))
                            {
                                parseTestTime(XII, which, culture);
                            }
                            else  if (XII.StartsWith("CHYBA prubehu") && (!parseFail(XII, which)))
                            {
                                return 1;// Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'d')
                        {
                            if (XII.StartsWith("Derecho") || XII.StartsWith("Dritto") || XII.StartsWith("Drept") || XII.StartsWith("Droit") || XII.StartsWith("Direto"))
                            {
                                if (XII.Contains('1'))
                                {
                                    pd.td[which].Straight1 = XII;
                                }
                                else if (XII.Contains('2'))
                                {
                                    pd.td[which].Straight2 = XII;
                                }
                            }
                            else if (XII.StartsWith("Data testu:"))// Cannot be in the loop below the language changes and the loop does fix it here.
                            {
                                // The culture chosen here stays in effect for every later date and
                                // time line in the file. Lines are processed in order, so the
                                // culture must be set before parseTestDate runs.
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("pl");
                                if (!parseTestDate(XII, which, culture)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Data test:") || XII.StartsWith("Data del test:") || XII.StartsWith("Datum testu:") || XII.StartsWith("Date du test:") || XII.StartsWith("Data do ensaio:") || XII.StartsWith("Data do teste:"))
                            {
                                if (!parseTestDate(XII, which, culture)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Data testului:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("ro");
                                if (!parseTestDate(XII, which, culture)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Draha -"))
                            {
                                // From this heading on, every remaining line is handled as
                                // tab-separated data or checksum text.
                                isNextLineToBeIgnored = true;
                            }
                            else if (XII.StartsWith("Durée du test:"))
                            {
                                parseTestTime(XII, which, culture);
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'e')
                        {
                            if (XII.StartsWith("Ensayo:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("es");
                            }
                            // Neither this check nor the temperature check is an else of the ones
                            // before it, so one 'e' line can reach more than one of them.
                            if (XII.StartsWith("Expected rut depth"))
                            {
                                if (!parseExpectedRutDepth(XII, which)) {return 1;} // Failure
                            }    
                            if ((XII.ToLower().Contains("temperature:") || XII.ToLower().Contains("temperatura:") || XII.ToLower().Contains("teplota:") || XII.ToLower().Contains("température:") || XII.ToLower().Contains("temperatur:") || XII.ToLower().Contains("temperatuur:")) && (!parseTemperature(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'f')
                        {
                            // Prefixes are plain ordinal-culture StartsWith checks and are case
                            // sensitive. A label with different capitalisation falls through
                            // without being parsed.
                            if (XII.StartsWith("FAIL passes:") || XII.StartsWith("FAIL pasa:") || XII.StartsWith("FAIL passa:") || XII.StartsWith("FAIL projde:") || XII.StartsWith("FAIL trece:") || XII.StartsWith("FAIL passe:") || XII.StartsWith("FAIL проходит:") || XII.StartsWith("Falha passa:") || XII.StartsWith("FAIL passiert:") || XII.StartsWith("Fehler passiert:") || XII.StartsWith("FAIL-passes:") || XII.StartsWith("FAIL passes:") || XII.StartsWith("FAIL przechodzi:") || XII.StartsWith("FAIL περάσει:"))
                            {
                                if (!parseFail(XII, which)) {return 1;} // Failure
                            }
                            else if (XII.StartsWith("Fecha de ensayo") || XII.StartsWith("Fecha de la prueba:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("es");
                                if (!parseTestDate(XII, which, culture)) { return 1; }// Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'g')
                        {
                            if (XII.StartsWith("Geht vorbei:"))
                            {
                                if (!parsePasses(XII, which)) {return 1; }// Failure
                            }
                            else if (XII.StartsWith("Geschwindigkeit:"))
                            {
                                if (!parseSpeed(XII, which)) {return 1; }// Failure
                            }
                            else if (XII.StartsWith("Gerade"))
                            {
                                if (XII.Contains('1'))
                                {
                                    pd.td[which].Straight1 = XII;
                                }
                                else if (XII.Contains('2'))
                                {
                                    pd.td[which].Straight2 = XII;
                                }
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'h')
                        {
                            if (XII.StartsWith("Hora del ensayo"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("es");
                                parseTestTime(XII, which, culture);
                            }
                            else if ((XII.StartsWith("Hloubka koleje:") || XII.StartsWith("Hloubka trasy:")) && (!parseRutDepth(XII, which)))
                            {
                                return 1;// Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'k')
                        {
                            if (XII.StartsWith("Karnety:") && (!parsePasses(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'l')
                        {
                            if (XII.StartsWith("La vitesse:") && (!parseSpeed(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'m')
                        {
                            if ((XII.StartsWith("mislukte passen:") || XII.StartsWith("Mislukte passen:")) && (!parseFail(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'o')
                        {
                            if (XII.StartsWith("Ora test:"))
                            {
                                parseTestTime(XII, which, culture);
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'p')
                        {
                            if (XII.StartsWith("Prędkość:") || XII.StartsWith("Predkosc:"))
                            {
                                if (!parseSpeed(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Passi:"))
                            {
                                // A "Passi:" line that also contains "routa" is the table heading.
                                // Any other "Passi:" line is a pass count, so the later branch
                                // that repeats "Passi:" is never reached for these lines.
                                if (XII.Contains("routa"))
                                {
                                    isNextLineToBeIgnored = true;
                                }
                                else if (!parsePasses(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Passes:") || XII.StartsWith("Pases:") || XII.StartsWith("Passaggi:") || XII.StartsWith("Passi:") || XII.StartsWith("Probiha:") || XII.StartsWith("Průkazy:") || XII.StartsWith("Pasos:"))
                            {
                                if (!parsePasses(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Passes (") || XII.StartsWith("Pasos - ") || XII.StartsWith("Passes -") || XII.StartsWith("Pases -") || XII.StartsWith("Passaggi -") || XII.StartsWith("Passi -") || XII.StartsWith("Pohyby -") || XII.StartsWith("Pase -") || XII.StartsWith("Pässe -") || XII.StartsWith("Przepustki -"))
                            {
                                isNextLineToBeIgnored = true;
                            }
                            else if (XII.StartsWith("Prueba:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("es");
                            }
                            else if (XII.StartsWith("Pases SIP:") || XII.StartsWith("Passaggi SIP:") || XII.StartsWith("Pasos SIP:"))
                            {
                                if (!parseSIP(XII, which)) {return 1; }// Failure
                            }
                            else if (XII.StartsWith("Profundidad huella:") || XII.StartsWith("Profundidad Rut:") || XII.StartsWith("Profundidad Rut:") || XII.StartsWith("Profondità solco:") || XII.StartsWith("Profondeur d'ornière:"))
                            {
                                if (!parseRutDepth(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Passaggi FAIL:") || XII.StartsWith("Pasos FAIL:"))
                            {
                                if (!parseFail(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Przejazdy SIP:"))
                            {
                                if (!parseSIP(XII, which)) {return 1; }// Failure
                            }
                            else if (XII.StartsWith("Prosto") || XII.StartsWith("Proste"))
                            {
                                if (XII.Contains('1'))
                                {
                                    pd.td[which].Straight1 = XII;
                                }
                                else if (XII.Contains('2'))
                                {
                                    pd.td[which].Straight2 = XII;
                                }
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'r')
                        {
                            if (XII.StartsWith("Rut depth:") || XII.StartsWith("Ritmul adâncime:") || XII.StartsWith("Rut diepte:") || XII.StartsWith("Rut głębokość:") || XII.StartsWith("Rut glebokosc:"))
                            {
                                if (!parseRutDepth(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Rychlost:") || XII.StartsWith("Rapidez:"))
                            {
                                if (!parseSpeed(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Rovný"))
                            {
                                if (XII.Contains('1'))
                                {
                                    pd.td[which].Straight1 = XII;
                                }
                                else if (XII.Contains('2'))
                                {
                                    pd.td[which].Straight2 = XII;
                                }
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'s')
                        {
                            if (XII.StartsWith("Speed:") || XII.StartsWith("Snelheid:"))
                            {
                                if (!parseSpeed(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Schnitttiefe:"))
                            {
                                if (!parseRutDepth(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Straight"))
                            {
                                if (XII.Contains('1'))
                                {
                                    pd.td[which].Straight1 = XII;
                                }
                                else if (XII.Contains('2'))
                                {
                                    pd.td[which].Straight2 = XII;
                                }
                            }
                            else if ((XII.StartsWith("SIP passes:") || XII.StartsWith("SIP passa:") || XII.StartsWith("SIP probiha:") || XII.StartsWith("SIP prochází:") || XII.StartsWith("SIP trece:") || XII.StartsWith("SIP passe:") || XII.StartsWith("SIP проходит:") || XII.StartsWith("SIP übergibt:") || XII.StartsWith("SIP-passen:") || XII.StartsWith("SIP passen:")) && (!parseSIP(XII, which)))
                            {
                                return 1;// Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'t')
                        {
                            if (XII.StartsWith("Test date:") && !parseTestDate(XII, which, culture)) { return 1; }// Failure
                            if (XII.StartsWith("Test Datum:") || XII.StartsWith("Test datum:") || XII.StartsWith("Testdatum:"))
                            {
                                // Index 5 is the character after "Test ". "Test Datum:" selects
                                // German, while "Test datum:" and "Testdatum:" select Dutch.
                                if (XII[5] == 'D')
                                {
                                    culture = System.Globalization.CultureInfo.CreateSpecificCulture("de");
                                }
                                else
                                {
                                    culture = System.Globalization.CultureInfo.CreateSpecificCulture("nl");
                                }
                                if (!parseTestDate(XII, which, culture)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Tester:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("fr");
                            }
                            else if (XII.StartsWith("Test:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                            }
                            else if (XII.StartsWith("Teste:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("pt");
                            }
                            else if (XII.StartsWith("Test time:") || XII.StartsWith("Test heure:") || XII.StartsWith("Tiempo de prueba:") || XII.StartsWith("Tempo di prova:") || XII.StartsWith("Timp de testare:") || XII.StartsWith("Temps de test:") || XII.StartsWith("Tempo do ensaio:") || XII.StartsWith("Tempo de teste:") || XII.StartsWith("Test Zeit:") || XII.StartsWith("Testzeit:"))
                            {
                                parseTestTime(XII, which, culture);
                            }
                            else if (XII.StartsWith("Test uur:") || XII.StartsWith("Test tijd:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("nl");
                                parseTestTime(XII, which, culture);
                            }
                            else if (XII.StartsWith("Tipo"))
                            {
                                // The first condition already catches "Tipo test:", so the
                                // repeated test in the second condition never matches.
                                if (XII.StartsWith("Tipo test:") || XII.StartsWith("Tipo di test:"))
                                {
                                    culture = System.Globalization.CultureInfo.CreateSpecificCulture("it");
                                    parseTestType(XII, which);
                                }
                                else if (XII.Contains("de ensayo:") || XII.Contains("de prueba:") || XII.StartsWith("Tipo test:"))
                                {
                                    parseTestType(XII, which);
                                }
                            }
                            else if (XII.StartsWith("Test type:") || XII.StartsWith("Test typ:") || XII.StartsWith("Testtyp:") || XII.StartsWith("Tipul testului:") || XII.StartsWith("Type de test:") || XII.StartsWith("Tipo de ensaio:") || XII.StartsWith("Tipo de teste:"))
                            {
                                parseTestType(XII, which);
                            }
                            else if (XII.StartsWith("Typ testu:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("cs");
                                parseTestType(XII, which);
                            }
                            else if (XII.StartsWith("Tip test:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("ro");
                                parseTestType(XII, which);
                            }
                            else if (XII.StartsWith("Temperature:") || XII.StartsWith("Temperatura:") || XII.StartsWith("Teplota:") || XII.StartsWith("Température:") || XII.StartsWith("Temperatur:") || XII.StartsWith("Temperatuur:"))
                            {
                                if (!parseTemperature(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Treceri:"))
                            {
                                if (!parsePasses(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Treceri"))
                            {
                                if (XII.Contains("SIP:"))
                                {
                                    if (!parseSIP(XII, which)) { return 1; }// Failure
                                }
                                else if (XII.Contains("ESUATE:"))
                                {
                                    if (!parseFail(XII, which)) { return 1; }// Failure
                                }
                                else if (XII.Contains("roata"))
                                {
                                    isNextLineToBeIgnored = true;
                                }
                            }
                            else if (XII.StartsWith("Tout droit"))
                            {
                                if (XII.Contains('1'))
                                {
                                    pd.td[which].Straight1 = XII;
                                }
                                else if (XII.Contains('2'))
                                {
                                    pd.td[which].Straight2 = XII;
                                }
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'v')
                        {
                            if ((XII.StartsWith("Velocidad:") || XII.StartsWith("Velocità:") || XII.StartsWith("Viteza:") || XII.StartsWith("Viteză:") || XII.StartsWith("Vitesse:") || XII.StartsWith("Velocidade:")) && (!parseSpeed(XII, which)))
                            {
                                return 1; // Failure
                            }

                            // Unlike the lowercase checks in the 'a', 'e' and 'w' branches, this
                            // check is case sensitive.
                            if ((XII.Contains("Temperature:") || XII.Contains("Temperatura:") || XII.Contains("Teplota:") || XII.Contains("Température:") || XII.Contains("Temperatur:") || XII.Contains("Temperatuur:")) && (!parseTemperature(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'w')
                        {
                            if ((XII.ToLower().Contains("temperature:") || XII.ToLower().Contains("temperatura:") || XII.ToLower().Contains("teplota:") || XII.ToLower().Contains("température:") || XII.ToLower().Contains("temperatur:") || XII.ToLower().Contains("temperatuur:")) && (!parseTemperature(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == 0xfc)// ü
                        {
                            if (XII.StartsWith("Übergänge:") && (!parsePasses(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == (int)'u')
                        {
                            if (XII.StartsWith("Ubergänge:") && (!parsePasses(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == 0x03B4)// δ
                        {
                            culture = System.Globalization.CultureInfo.CreateSpecificCulture("el");
                        }
                        else if (char.ToLowerInvariant(XII[0]) == 0x03C4)// τ
                        {
                            if (XII.StartsWith("Τύπος δοκιμής:") || XII.StartsWith("ΤΥΠΟΣ ΔΟΚΙΜΗΣ:"))
                            {
                                parseTestType(XII, which);
                            }
                            else if (XII.StartsWith("Ταχύτητα:"))
                            {
                                if (!parseSpeed(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("ΤΤο SIP περνά:") && (!parseSIP(XII, which)))
                            {
                                return 1;// Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == 0x03B7)// η
                        {
                            if ((XII.StartsWith("ΗΜΕΡΟΜΗΝΙΑ ΔΟΚΙΜΗΣ:") || XII.StartsWith("Ημερομηνία δοκιμής:")) && (!parseTestDate(XII, which, culture)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if (char.ToLowerInvariant(XII[0]) == 0x03C7)// χ
                        {
                                // Every line starting with 'χ' or 'Χ' is handed to parseTestTime
                                // without a prefix check.
                                parseTestTime(XII, which, culture);
                        }
                        else if ((XII[0] | ((char)32)) == 0x43A)// к
                        {
                            culture = System.Globalization.CultureInfo.CreateSpecificCulture("ru");
                        }
                        else if ((XII[0] | ((char)32)) == 0x434)// д
                        {
                            if ((XII.StartsWith("Дата испытаний:") || XII.StartsWith("Данные о тесте:")) && (!parseTestDate(XII, which, culture)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if (char.ToLowerInvariant(XII[0]) == 0x0442)// т
                        {
                            if (XII.StartsWith("Тип теста:"))
                            {
                                parseTestType(XII, which);
                            }
                            else if (XII.StartsWith("Температура:"))
                            {
                                if (!parseTemperature(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Тест:"))
                            {
                                culture = System.Globalization.CultureInfo.CreateSpecificCulture("ru");
                            }
                        }
                        else if ((XII[0] | ((char)32)) == 0x0432)// в
                        {
                            // Every line starting with 'в' or 'В' is treated as a test-time line,
                            // with no prefix check.
                            parseTestTime(XII, which, culture);
                        }
                        else if ((XII[0] | ((char)32)) == 0x043F)// п
                        {
                            if (XII.StartsWith("Пропуска:"))
                            {
                                if (!parsePasses(XII, which)) { return 1; }// Failure
                            }
                            else if (XII.StartsWith("Прямой") || XII.StartsWith("Прямо"))
                            {
                                if (XII.Contains('1'))
                                {
                                    pd.td[which].Straight1 = XII;
                                }
                                else if (XII.Contains('2'))
                                {
                                    pd.td[which].Straight2 = XII;
                                }
                            }
                            // This is a separate if, not an else, so it runs after the two checks
                            // above.
                            if (XII.StartsWith("Проходы:"))
                            { isNextLineToBeIgnored = true; }
                        }
                        else if (char.ToLowerInvariant(XII[0]) == 0x0441)// с
                        {
                            if (XII.StartsWith("Скорость:") && (!parseSpeed(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == 0x0433)// г
                        {
                            if (XII.StartsWith("Глубина рут:") && (!parseRutDepth(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if (char.ToLowerInvariant(XII[0]) == 0x03C0)// π
                        {
                            if (XII.StartsWith("Περνάει -"))
                            {
                                isNextLineToBeIgnored = true;
                            }
                            else if (XII.StartsWith("Περάσματα:") && (!parsePasses(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == 0x03B8)// θ
                        {
                            if (XII.StartsWith("Θερμοκρασία:") && (!parseTemperature(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        else if ((XII[0] | ((char)32)) == 0x03B2)// β
                        {
                            if (XII.StartsWith("Βάθος διαδρομής:") && (!parseRutDepth(XII, which)))
                            {
                                return 1; // Failure
                            }
                        }
                        // Header lines end here. Only lines that reach the code below, in table
                        // mode or carrying the warning text that continues earlier, add to the
                        // data.
                        continue;
                    }
                    // A blank table line adds CR+LF, 13+10=23, to the sum. This stands for the
                    // line break ReadAllLines removed.
                    if (XII == "")
                    { calecksum += ((int)'\r') + '\n'; }
                    else if (XII.Equals("[CHECKSUM]")) { GetCheckSum(XII, ref calecksum); }
                    else
                    {
                        // RemoveEmptyEntries collapses repeated tabs, so "100\t\t2.5" still counts
                        // as two fields.
                        string[] Xcs = XII.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        switch (Xcs.Length)
                        {
                            // A single field is taken as the stored checksum and is not added to
                            // the sum. If several such lines appear, the last one wins.
                            case 1:
                                pd.td[which].checksum = XII;
                                break;
                            case 2:
                                GetCheckSum(XII, ref calecksum);
                                if (!int.TryParse(Xcs[0].Trim(), out newPoint) || !tryParseDouble(Xcs[1].Trim(), out passsd)) { System.Windows.Forms.MessageBox.Show("Could Not Parse DATA: " + XII, "Header Error"); return 1; }
                                // manusBad holds the running maximum rut depth, so adjRutDepth
                                // never decreases. For depths 1.2, 1.0, 1.5 it stores 1.2, 1.2,
                                // 1.5.
                                pd.td[which].pass.Add(newPoint); pd.td[which].RutDepth.Add(passsd); if (manusBad < passsd) { manusBad = passsd; }// Change was for excel 2010
                                // Two-column rows carry no temperature, so -9999.0 is stored to
                                // keep RutTemp the same length as pass and RutDepth.
                                pd.td[which].adjRutDepth.Add(manusBad); pd.td[which].RutTemp.Add(-9999.0);
                                // stripInfPnt was reset to -1 above. If nothing changes it, the
                                // first data row satisfies this test and fixes both strip values.
                                // The double.MinValue sentinel makes sure they are captured only
                                // once.
                                if (pd.td[which].stripInfPnt <= newPoint && pd.td[which].adjStripInfValue == double.MinValue)
                                {
                                    pd.td[which].stripInfValue = passsd;
                                    pd.td[which].adjStripInfValue = manusBad;
                                }
                                break;
                            case 3:
                                GetCheckSum(XII, ref calecksum);
                                if (!int.TryParse(Xcs[0].Trim(), out newPoint) || !tryParseDouble(Xcs[1].Trim(), out passsd) || !tryParseDouble(Xcs[2].Trim(), out a2)) { System.Windows.Forms.MessageBox.Show("Could Not Parse DATA: " + XII, "Header Error"); return 1; }
                                pd.td[which].pass.Add(newPoint); pd.td[which].RutDepth.Add(passsd); if (manusBad < passsd) { manusBad = passsd; }// Change was for excel 2010
                                pd.td[which].adjRutDepth.Add(manusBad); pd.td[which].RutTemp.Add(a2);
                                if (pd.td[which].stripInfPnt <= newPoint && pd.td[which].adjStripInfValue == double.MinValue)
                                {
                                    pd.td[which].stripInfValue = passsd;
                                    pd.td[which].adjStripInfValue = manusBad;
                                }
                                break;
                        }
                    }
                }

            }
            catch (Exception ex)// Not able to read the file
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "The file could not be read");
                return 1;
            }
            // The stored checksum is compared as eight uppercase hex digits. For example, a sum of
            // 0x6758B6 is written as "006758B6".
            string calcSum = calecksum.ToString("X08").ToUpper();
            // If no single-field line set checksum, the Trim call throws here, outside the try
            // block, unless checksum holds a default value.
            string fileSum = pd.td[which].checksum.Trim();
            if (!calcSum.Equals(fileSum))
            {
                // A second try adds 10, one line feed, to accept a file whose final line ending is
                // counted differently. Anything else is rejected.
                calecksum += 10;
                if (!calecksum.ToString("X08").ToUpper().Equals(pd.td[which].checksum.Trim()))
                {
                    showMessageBox(pd.td[which].filename + " Checksum does not match.", "File Error!");

                    return 1;
                }
            }
            return 0;
        }

        private uint GetChecksumEntireFile(string filename, int end)
        {
            uint cs = 0;
            int i, j;
            byte[] SomeBytes = System.IO.File.ReadAllBytes(filename);
            // Files of 20 bytes or less return 0. For longer files the scan starts end bytes
            // before the end of the file and moves back to just after the previous '\n'.
            if (SomeBytes.Length > 20)
            {
                i = SomeBytes.Length - end;
                for (; i > 0; i -= 1)
                {
                    if (SomeBytes[i] == '\n')
                    {
                        i += 1; break;
                    }
                }
                // The sum covers bytes from offset 2 up to, but not including, the start of that
                // final line.
                for (j = 2; j < i; j += 1)
                {
                    cs += SomeBytes[j];
                }
            }
            return cs;
        }
        /// <summary>
        /// This returns four byte sums, each taken over a different window and subtracted from the
        /// same constant: the whole file, from offset 2, all but the last 10 bytes, and offsets 3
        /// up to length-21. The subtraction wraps modulo 2^32 when a sum is larger than the
        /// constant.
        /// </summary>
        private uint[] GetChecksumEntireFile2(string filename)
        {
            uint cs1 = 0, cs2 = 0, cs3 = 0, cs4 = 0;
            int j;
            byte[] SomeBytes = System.IO.File.ReadAllBytes(filename);
            if (SomeBytes.Length > 20)
            {
                for (j = 0; j < SomeBytes.Length; j++)
                {
                    cs1 += SomeBytes[j];
                    if (j > 1)
                        cs2 += SomeBytes[j];
                    if (j < SomeBytes.Length - 10)
                        cs3 += SomeBytes[j];
                    if (j > 2 && j < SomeBytes.Length - 21)
                        cs4 += SomeBytes[j];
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

        private void showMessageBox(string info, string title)
        {
            info += "\n\nFile may have been altered or is incomplete.";
            System.Windows.Forms.MessageBox.Show(info, title);
        }
        /// <summary>
        /// This keeps only the points whose pass count is a multiple of the combo-box step. A step
        /// of 0 keeps every point. For example, with step 500, passes 500, 1000, 1500 are kept and
        /// 750 is dropped. X and Y must be at least as long as Y.Count.
        /// </summary>
        private double[][] getAvgMaxData(List<double> Y, List<double> X)
        {
            double[][] resrut = new double[2][];
            List<double> listPasses = new List<double>();
            List<double> listRut = new List<double>();

            int comboValue = GetComboBoxValue();

            for (int i = 0; i < Y.Count; i++)
            {
                if (comboValue == 0 || (X[i] % comboValue) == 0)
                {
                    listPasses.Add(X[i]);
                    listRut.Add(Y[i]);
                }
            }

            resrut[0] = listPasses.ToArray();
            resrut[1] = listRut.ToArray();

            return resrut;
        }

        private double[] AddAvg(int which, Color clr, ref Graph graph, bool usePicBx, float fontSize)
        {
            double[] userfulData = new double[3];
            double[][] _avgResults;
            // When there is no averaged data, the method returns three zeros and draws nothing.
            if (pd.td[which].logAvgRut.Count >= 1)
            {
                _avgResults = getAvgMaxData(pd.td[which].logAvgRut, pd.td[which].logPasses);

                graph.AddPoints(_avgResults[1], _avgResults[0], clr);

                // A stripping estimate needs more than five filtered points and an enabled log
                // option. The 3 passed in tags this as the average curve, and the last filtered
                // pass count is used as the end point.
                if((ckBxSIP.Checked || ckBxShowBiLines.Checked) && _avgResults[0].Length > 5 && _avgResults[1].Length > 5 && ckBoxAddLogAvg.Checked)
                {
                    graph.setPixelWidth(1);
                    // The line width is set to 1 for the fit lines and set back to 3 afterwards,
                    // so later curves draw at the normal width.
                    userfulData = CalcCreepyStripper2(_avgResults[0], _avgResults[1], ref graph, clr, (int)_avgResults[0][_avgResults[0].Length - 1], 3, usePicBx, fontSize, out pd.td[which].sipFound, (which == pd.left), pd.td[which].expectedRutDepth);

                    graph.setPixelWidth(3);
                }
            }

            return userfulData;
        }

        private double[] AddMax(int which, Color clr, ref Graph graph, bool usePicBx, float fontSize)
        {
            double[] userfulData = new double[3];
            double[][] _avgResults;

            // The guard tests logAvgRut, not logMaxRut, so the two lists are assumed to have the
            // same length.
            if (pd.td[which].logAvgRut.Count >= 1)
            {
                _avgResults = getAvgMaxData(pd.td[which].logMaxRut, pd.td[which].logPasses);

                graph.AddPoints(_avgResults[1], _avgResults[0], clr);

                if ((ckBxSIP.Checked || ckBxShowBiLines.Checked) && _avgResults[0].Length > 5 && _avgResults[1].Length > 5 && ckBxAddLogMax.Checked)
                {
                    graph.setPixelWidth(1);

                    // The 4 tags this as the max curve. It writes to the same sipFound as AddAvg,
                    // so whichever of the two runs last sets the value.
                    userfulData = CalcCreepyStripper2(_avgResults[0], _avgResults[1], ref graph, clr, (int)_avgResults[0][_avgResults[0].Length - 1], 4, usePicBx, fontSize, out pd.td[which].sipFound, (which == pd.left), pd.td[which].expectedRutDepth);
                    graph.setPixelWidth(3);
                }
            }

            return userfulData;
        }

        /// <summary>
        /// Both ends are rounded half up, and the upper end is exclusive. For minX=0.4 and maxX=3.6
        /// the result holds x=0,1,2,3. If maxX rounds below minX, the negative array size throws.
        /// </summary>
        private double[][] GetLine(double minX, double maxX, double slope, double intercept)
        {
            int i, j;
            double[][] YX = new double[2][];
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
        /// norm carries a running maximum through the calls, so adjRutDepth100 and adjRutDepth are
        /// rewritten as a curve that never decreases. The caller must start norm low and pass rows
        /// in order.
        /// </summary>
        private void AddDataList(int i, int which, ref double norm)
        {
            if (which >= 0 && i < pd.td[which].pass.Count)
            {
                pd.td[which].pass100.Add(pd.td[which].pass[i]);
                pd.td[which].RutDepth100.Add(pd.td[which].RutDepth[i]);
                if (norm < pd.td[which].RutDepth[i])
                    norm = pd.td[which].RutDepth[i];
                pd.td[which].adjRutDepth100.Add(norm);
                pd.td[which].adjRutDepth[i] = norm;
                pd.td[which].RutTemp100.Add(pd.td[which].RutTemp[i]);
            }
        }
    }
}
