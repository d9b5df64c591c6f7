/*
 * Holds every player-facing string of the game for English and German, plus a weighted lookup
 * table for box contents. The static Current property lazily creates one shared instance and loads
 * English into it. Init fills the fixed-size arrays with one language. Callers read them directly
 * or through Resolve, which swaps numbered "%0", "%1" placeholders for arguments. The TX_ and BOX_
 * constants are the array indices that tie callers to entries. Calling Init again switches
 * language in place for every array except txt_tutorial, which is replaced with a new array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RoboMiner2
{
    class Texter
    {
        #region Singleton
        /// <summary>
        /// Stays null until Current is first read. After that, the same instance is returned for
        /// the rest of the program.
        /// </summary>
        private static Texter _current;

        public static Texter Current
        {
            get
            {
                // The first read builds the instance and loads English. A later language switch
                // goes through Init on this instance, not through a new object.
                if (_current == null)
                {
                    _current = new Texter();
                    _current.Init(Language.EN);
                }
                return _current;
            }
        }
        #endregion

        #region DE / EN

        /// <summary>
        /// Only these two values are handled. GetLanguageName, GetLanguageCode and Init treat
        /// anything that is not DE as English or as unknown.
        /// </summary>
        public enum Language
        {
            EN,
            DE
        }

        /// <summary>
        /// Written only by Init. Assigning it directly changes no strings, so a language switch
        /// must go through Init.
        /// </summary>
        public Language CurrentLanguage;

        #endregion
        #region DE / EN

        /// <summary>
        /// Returns the language's own name for display. A value cast from an int outside the enum
        /// falls through the switch and gets an empty string.
        /// </summary>
        public static string GetLanguageName(Language lang)
        {
            switch (lang)
            {
                case Language.DE:
                    return "Deutsch";
                case Language.EN:
                    return "English";
            }
            return "";
        }
        /// <summary>
        /// Inverse of GetLanguageCode. The match is exact and case-sensitive, so only "DE" gives
        /// German. Any other input, including "de", an empty string or null, falls back to English.
        /// </summary>
        public static Language GetLanguageFromString(string s)
        {
            if (s == "DE") 
            {
                return Language.DE;
            }
            return Language.EN;
        }
        /// <summary>
        /// Produces the two-letter code that GetLanguageFromString reads back. For example, DE
        /// gives "DE" and back gives DE, and EN gives "EN" and back gives EN.
        /// </summary>
        public static string GetLanguageCode(Language lang)
        {
            if (lang == Language.DE)
            {
                return "DE";
            }
            return "EN";
        }
        
        #endregion


        /// <summary>
        /// Each TX_ constant is an index into txt. Both language branches of Init assign every
        /// index from 0 to 56, so any of them can be passed to Resolve(int) once Init has run.
        /// </summary>
        public const int TX_AAAH = 0;
        public const int TX_RESETROBO = 1;
        public const int TX_RESTARTMINE = 2;
        public const int TX_REALLYEXIT = 3;
        public const int TX_NOLADDERS      =4;
        public const int TX_NOPILLARS      =5;
        public const int TX_NOENERGY       =6;
        public const int TX_EARNED         =7;
        public const int TX_OUCH           =8;
        public const int TX_STOPTOUCH      =9;
        public const int TX_FOUNDDIAMOND  =10;
        public const int TX_OREWASTED     =11;
        public const int TX_OREFULL       =12;
        public const int TX_TUTORIAL      =13;
        public const int TX_NEWGAME      = 14;
        public const int TX_USEITEM      = 15;
        public const int TX_LOADGAME = 16;
        public const int TX_LOAD = 17;
        public const int TX_DELETE = 18;
        public const int TX_REALLYDELETE = 19;
        public const int TX_REALLYLOAD = 20;
        public const int TX_TOOEXPENSIVE = 21;
        public const int TX_BUY = 22;
        public const int TX_NAMEROBOT      =23;
        public const int TX_LOADERROR      =24;
        public const int TX_YESNEXT        =25;
        public const int TX_RUNRUN         =26;
        public const int TX_SOUNDS         =27;
        public const int TX_SHOP           =28;
        public const int TX_SETTINGS       =29;
        public const int TX_LETSGO         =30;
        public const int TX_INVENTORY      =31;
        public const int TX_BNEWGAME       =32;
        public const int TX_BRESTART       =33;
        public const int TX_BEXIT          =34;
        public const int TX_BSAVE          =35;
        public const int TX_OVERWRITE      =36;
        public const int TX_CURLEVEL       =37;
        public const int TX_CURDEPTH       =38;
        public const int TX_DEATHS         =39;
        public const int TX_CURDIAMOND     =40;
        public const int TX_CURRENTSTATS   =41;
        public const int TX_ALLTIMESTATS   =42;
        public const int TX_MAXDEPTH       =43;
        public const int TX_DIGGED         =44;
        public const int TX_MAXMONEY       =45;
        public const int TX_DFALLEN        =46;
        public const int TX_DCRUSHED       =47;
        public const int TX_DEXPLODED      =48;
        public const int TX_DENERGY        =49;

        public const int TX_TAPEXIT        =50;
        public const int TX_MINIMAP        =51;
        public const int TX_VIBRATE        =52;
        public const int TX_CAMTILT        =53;
        public const int TX_KEYSARROWS     =54;
        public const int TX_KEYSWASD       =55;
        public const int TX_KEYMAPPING = 56;

        /// <summary>
        /// Sets the length of txt. A new message id must be below this value, so adding one means
        /// raising TX_MAX and assigning the new index in both branches of Init.
        /// </summary>
        public const int TX_MAX = 57;


        /// <summary>
        /// Sized once here and reused across Init calls. Entries stay null until Init runs, which
        /// only matters for an instance built with new instead of through Current.
        /// </summary>
        public string[] txt = new string[TX_MAX];

        /// <summary>
        /// Item names, where index 0 is the "no items" label. Init writes all four slots for both
        /// languages.
        /// </summary>
        public string[] txt_item = new string[4];

        /// <summary>
        /// Upgrade names. Init writes all five slots for both languages.
        /// </summary>
        public string[] txt_upgrade = new string[5];

        /// <summary>
        /// Ore names with 23 slots, where Init fills only indices 1 to 22. Index 0 stays null, so
        /// reading slot 0 gives no name.
        /// </summary>
        public string[] txt_orenames = new string[23];

        /// <summary>
        /// Messages shown for a box's content, indexed by the BOX_ constants. Several contain "%0"
        /// for a count or amount that the caller supplies through Resolve.
        /// </summary>
        public string[] txt_boxes = new string[10];

        /// <summary>
        /// Box content ids. They index txt_boxes and are the byte values stored in
        /// weighted_box_content, where a lower id appears more often.
        /// </summary>
        public const int BOX_MONEY = 0;
        public const int BOX_LADDER = 1;
        public const int BOX_PILLAR = 2;
        public const int BOX_MAP = 3;
        public const int BOX_SCANNER = 4;
        public const int BOX_SCANNERITEM = 5;
        public const int BOX_DYNA1 = 6;
        public const int BOX_DYNA2 = 7;
        public const int BOX_BIGMONEY = 8;
        public const int BOX_DUCK = 9;

        /// <summary>
        /// Number of box kinds. It bounds the outer loop that builds weighted_box_content and
        /// matches the length of txt_boxes.
        /// </summary>
        public const int BOX_MAX = 10;

        /// <summary>
        /// Built by the constructor with 10 - id copies of each box id, so 55 entries in total. An
        /// index picked uniformly over this array yields BOX_MONEY with odds 10/55 and BOX_DUCK
        /// with odds 1/55.
        /// </summary>
        public byte[] weighted_box_content;

        /// <summary>
        /// Replaced by Init with a new 15-line array per language, one line per tutorial step. Code
        /// that kept the old array reference still sees the previous language after a switch.
        /// </summary>
        public string[] txt_tutorial = new string[1];

         /// <summary>
         /// Only builds the weighting table. Strings are loaded separately by Init, which Current
         /// calls right after construction.
         /// </summary>
         public Texter()
        {
            List<byte> w = new List<byte>();
            for (byte i = 0; i < BOX_MAX; i++)
            {
                // Box id i gets 10 - i entries. For example, id 0 gets ten, id 4 gets six and id 9
                // gets one, giving a total of 10+9+...+1 = 55.
                for (byte ii = 0; ii < 10 - i; ii++)
                {
                    w.Add(i);
                }
            }
            weighted_box_content = w.ToArray();
        } 

        /// <summary>
        /// Looks up the template by message id and then substitutes it. An id outside 0 to TX_MAX-1
        /// throws an index exception before any substitution.
        /// </summary>
        public string Resolve(int id, params string[] pars)
        {
            return Resolve(txt[id], pars);
        }
        /// <summary>
        /// Replaces "%0" with the first argument, "%1" with the second, and so on, working through
        /// the arguments in order. For example, "Run, %0, Run!" with one argument "Bob" gives "Run,
        /// Bob, Run!". With no arguments the template is returned unchanged, and placeholders
        /// without a matching argument stay in the text.
        /// </summary>
        public string Resolve(string str, params string[] pars)
        {
            int i = 0;
            foreach (string ss in pars)
            {
                // Every occurrence is replaced in the string built so far. A value inserted for an
                // earlier placeholder that itself contains a later placeholder such as "%1" is
                // therefore substituted again. A null argument removes its placeholder.
                str = str.Replace("%" + i, ss);
                i++;
            }
            return str;
        }

        /// <summary>
        /// Sets the language and overwrites all string tables in one pass. It runs automatically,
        /// with English, the first time Current is read, and can be called again at any time to
        /// switch.
        /// </summary>
        public void Init(Language lang)
        {
            CurrentLanguage = lang;
            // Only DE takes the German branch. Every other value, including an int cast outside
            // the enum, loads English.
            if (lang == Language.DE)
            {
                txt_item[0] = "Keine Gegenstände";
                txt_item[1] = "Dynamit";
                txt_item[2] = "Großes Dynamit";
                txt_item[3] = "Diamantenscanner";

                txt_upgrade[0] = "Batterie Upgrade";
                txt_upgrade[1] = "Lager Upgrade";
                txt_upgrade[2] = "Scanner Upgrade";
                txt_upgrade[3] = "Bohrer Upgrade";
                txt_upgrade[4] = "Fallschirm Upgrade";

                // "%0" in the money, dynamite and big-money texts is filled through
                // Resolve(string, ...) with the amount. The "$" after it is literal text.
                txt_boxes[BOX_MONEY] = "Ich habe %0$ bekommen!";
                txt_boxes[BOX_LADDER] = "Ich habe Leitern bekommen!";
                txt_boxes[BOX_PILLAR] = "Ich habe Pfeiler bekommen!";
                txt_boxes[BOX_MAP] = "Etwas Karte wurde enthüllt!";
                txt_boxes[BOX_SCANNER] = "Ein Scanner erscheint!";
                
                txt_boxes[BOX_DYNA1] = "Ich habe %0 Dynamit erhalten!";
                txt_boxes[BOX_DYNA2] = "Ich habe %0 großes Dynamit erhalten!";
                txt_boxes[BOX_BIGMONEY] = "Ich habe unglaubliche %0$ erhalten!";
                txt_boxes[BOX_SCANNERITEM] = "Ich habe einen Diamantenscanner erhalten!";
                
                txt_boxes[BOX_DUCK] = "Nur eine Gummiente .. wertlos";

                // Starts at index 1, matching the English branch, so both languages leave index 0
                // null.
                txt_orenames[1] = "Kohle";
                txt_orenames[2] = "Eisen";
                txt_orenames[3] = "Nickel";
                txt_orenames[4] = "Aluminium";
                txt_orenames[5] = "Kupfer";
                txt_orenames[6] = "Blei";
                txt_orenames[7] = "Silber";
                txt_orenames[8] = "Gold";
                txt_orenames[9] = "Uran";
                txt_orenames[10] = "Amethyst";
                txt_orenames[11] = "Citrin";
                txt_orenames[12] = "Rubin";
                txt_orenames[13] = "Saphir";
                txt_orenames[14] = "Smaragd";
                txt_orenames[15] = "Diamant";
                txt_orenames[16] = "Obsidian";
                txt_orenames[17] = "Dilithium";
                txt_orenames[18] = "Kryptonit";
                txt_orenames[19] = "Adamantium";
                txt_orenames[20] = "Tiberium";
                txt_orenames[21] = "Herdstein";
                txt_orenames[22] = "Antimaterie";

                // A new array replaces the previous one rather than writing into it, so its length
                // comes from this list, not from the field's initial size of 1.
                txt_tutorial = new string[]{
                    "Willkommen bei Robo Miner",
                    "Dein Ziel ist es den ultimativen Diamanten zu finden...",
                    "...welcher irgendwo im Untergrund versteckt ist",
                    "Der rote Pfeil hinter mir zeigt in seine Richtung",
                    "Um mich zu kontrollieren, tippe einfach\nin die Richtung, in die ich gehen soll",
                    "Wenn du also links von mir tippst, dann\ngehe ich nach links",
                    "Wenn dort Erde ist, dann werde ich sie weggraben", 
                    "Wenn ich nach oben gehe, werde ich eine Leiter setzen,\n wenn nötig",
                    "Graben und Bewegen kostet Energie, welche hier angezeigt wird",
                    "Jedesmal, wenn ich an die Oberfläche komme\nwerden meine Vorräte aufgefüllt",
                    "Wenn du Erde unter einem Stein weggräbst, wird\nder Stein herunterfallen",
                    "aber du kannst einen Pfeiler setzen um das zu verhindern",
                    "Du wirst wertvolle Mineralien in der Mine finden\ndie du graben kannst...",
                    "...um Geld zu verdienen. Gib es hier für Upgrades oder Gegenstände aus",
                    "Alles klar - du weißt jetzt das wichtigste\nEs kann losgehen!"
                };

                // Fills every index from TX_AAAH to TX_KEYMAPPING. The order of these lines does
                // not matter because each writes a distinct slot.
                txt[TX_AAAH] = "AAAH!";
                txt[TX_RESETROBO] = "Willst du wirklich einen neuen Roboter?";
                txt[TX_RESTARTMINE] = "Willst du diese Mine wirklich neu starten?";
                txt[TX_REALLYEXIT] = "Willst du wirklich beenden?";
                txt[TX_NOLADDERS] = "Ich habe keine Leitern mehr";
                txt[TX_NOPILLARS] = "Ich habe keine Pfeiler mehr";
                txt[TX_NOENERGY] = "Akku leer ...";
                txt[TX_EARNED] = "Ich habe %0$ verdient";
                txt[TX_OUCH] = "Autsch...";
                txt[TX_STOPTOUCH] = "Hör auf mich zu berühren!";
                txt[TX_FOUNDDIAMOND] = "DER DIAMANT!\nBringen wir ihn zurück zum UFO";
                txt[TX_OREWASTED] = "Mein Lager ist voll ...\ndieser Fund ist verschwendet";
                txt[TX_OREFULL] = "Mein Lager ist voll - zurück zum UFO";
                txt[TX_TUTORIAL] = "Willst du die Einführung spielen?";
                txt[TX_NEWGAME] = "Willst du ein neues Spiel beginnen?";
                txt[TX_USEITEM] = "Benutzen";
                txt[TX_LOADGAME] = "Spiel laden";
                txt[TX_LOAD] = "Laden";
                txt[TX_DELETE] = "Löschen";
                txt[TX_REALLYDELETE] = "Diesen Spielstand wirklich löschen?";
                txt[TX_REALLYLOAD] = "Diesen Spielstand wirklich laden?";
                txt[TX_TOOEXPENSIVE] = "Nicht genug Geld";
                txt[TX_BUY] = "Kaufen";
                txt[TX_NAMEROBOT] = "Benenne Deinen Roboter:";
                txt[TX_LOADERROR] = "Fehler beim Laden";
                txt[TX_YESNEXT] = "JAA! Ab zur nächsten Mine!";
                // Has one placeholder, "%0", which the caller fills through Resolve(TX_RUNRUN,
                // value).
                txt[TX_RUNRUN] = "Lauf, %0, Lauf!";
                txt[TX_SOUNDS] = "Geräusche";
                txt[TX_SHOP] = "Shop";
                txt[TX_SETTINGS] = "Einstellungen";
                txt[TX_LETSGO] = "Los geht's";
                txt[TX_INVENTORY] = "Inventar";
                txt[TX_BNEWGAME] = "Neues Spiel";
                txt[TX_BRESTART] = "Mine neu starten";
                txt[TX_BEXIT] = "Beenden";
                txt[TX_BSAVE] = "Speichern";
                txt[TX_OVERWRITE] = "Spiel speichern?";
                txt[TX_CURDEPTH] = "Aktuelle Tiefe";
                txt[TX_CURLEVEL] = "Aktueller Level";
                txt[TX_DEATHS] = "Verluste";
                txt[TX_CURDIAMOND] = "Diamant";
                txt[TX_CURRENTSTATS] = "Diese Mine";
                txt[TX_ALLTIMESTATS] = "Gesamt";
                txt[TX_MAXDEPTH] = "Max Tiefe";
                txt[TX_DIGGED] = "Gegraben";
                txt[TX_MAXMONEY] = "Einnahmen";
                txt[TX_DFALLEN] = "Sturz";
                txt[TX_DCRUSHED] = "Steinschlag";
                txt[TX_DEXPLODED] = "Explosion";
                txt[TX_DENERGY] = "Batterie";

                txt[TX_TAPEXIT] = "Drücken um zu schließen";
                txt[TX_MINIMAP] = "Mini Map";
                txt[TX_VIBRATE] = "Vibrieren";
                txt[TX_CAMTILT] = "3D Schwenk";
                txt[TX_KEYSARROWS] = "Pfeiltasten";
                txt[TX_KEYSWASD] = "WASD";
                txt[TX_KEYMAPPING] = "Tastenbelegung";
            }
            else
            {
                // English is the fallback for any language other than DE. It fills the same slots
                // as the German branch, so switching languages leaves no entry from the other
                // language behind.
                txt_item[0] = "No items";
                txt_item[1] = "Dynamite";
                txt_item[2] = "Big Dynamite";
                txt_item[3] = "Diamond Scanner";

                txt_upgrade[0] = "Battery Upgrade";
                txt_upgrade[1] = "Storage Upgrade";
                txt_upgrade[2] = "Scanner Upgrade";
                txt_upgrade[3] = "Drill Upgrade";
                txt_upgrade[4] = "Parachute Upgrade";

                txt_boxes[BOX_MONEY] = "I got %0$!";
                txt_boxes[BOX_LADDER] = "I got ladders!";
                txt_boxes[BOX_PILLAR] = "I got pillars!";
                txt_boxes[BOX_MAP] = " Some map was revealed!";
                txt_boxes[BOX_SCANNER] = "A diamond scanner appeared!";
                
                txt_boxes[BOX_DYNA1] = "I got %0 dynamite!";
                txt_boxes[BOX_DYNA2] = "I got %0 big dynamite!";
                txt_boxes[BOX_BIGMONEY] = "I got a whopping %0$!";
                txt_boxes[BOX_SCANNERITEM] = "I got a diamond scanner!";
                txt_boxes[BOX_DUCK] = "Just a rubberduck .. worthless";

                txt_orenames[1] = "Coal";
                txt_orenames[2] = "Iron";
                txt_orenames[3] = "Nickel";
                txt_orenames[4] = "Aluminum";
                txt_orenames[5] = "Copper";
                txt_orenames[6] = "Lead";
                txt_orenames[7] = "Silver";
                txt_orenames[8] = "Gold";
                txt_orenames[9] = "Uranium";
                txt_orenames[10] = "Amethyst";
                txt_orenames[11] = "Citrin";
                txt_orenames[12] = "Ruby";
                txt_orenames[13] = "Saphir";
                txt_orenames[14] = "Smaragd";
                txt_orenames[15] = "Diamond";
                txt_orenames[16] = "Obsidian";
                txt_orenames[17] = "Dilithium";
                txt_orenames[18] = "Cryptonid";
                txt_orenames[19] = "Adamantium";
                txt_orenames[20] = "Tiberium";
                txt_orenames[21] = "Hearthstone";
                txt_orenames[22] = "Antimatter";
                
                // Has the same number of steps as the German list, so a tutorial step index stays
                // valid after a language switch.
                txt_tutorial = new string[]{
                    "Welcome to Robo Miner",
                    "Your goal is to find the ultimate diamond...",
                    "...which is somewhere under ground",
                    "The red arrow behind me points to it",
                    "To control me, you just tap\nin the direction you want me to go",
                    "So, if you tap left of me, I will go left",
                    "If there is some dirt, I will dig it away", 
                    "If I go up, I will place a ladder when needed",
                    "Digging and moving costs energy, which is displayed here",
                    "Everytime I come back to the surface\nmy supplies are refilled",
                    "If you dig away dirt underneath a rock\nthe rock will fall down and crush you",
                    "but you can place a pillar to stop it from falling",
                    "You will find precious ores in the mines,\nwhich you can dig...",
                    "...to earn money. Spend it here to buy upgrades and items",
                    "Alright - with the basics covered, you're good to go!"
                };

                // Mirrors the German assignments slot for slot. TX_EARNED and TX_RUNRUN carry the
                // same single "%0" placeholder in both languages, so Resolve calls work unchanged
                // in either.
                txt[TX_AAAH] = "AAAH!";
                txt[TX_RESETROBO] = "Do you really want to get a new Robot?";
                txt[TX_RESTARTMINE] = "Do you really want to restart this mine?";
                txt[TX_REALLYEXIT] = "Do you really want to exit?";
                txt[TX_NOLADDERS] = "I have no ladders left";
                txt[TX_NOPILLARS] = "I have no pillars left";
                txt[TX_NOENERGY] = "Out of energy ...";
                txt[TX_EARNED] = "I've earned %0$";
                txt[TX_OUCH] = "Ouch...";
                txt[TX_STOPTOUCH] = "Stop touching me!";
                txt[TX_FOUNDDIAMOND] = "THE DIAMOND!\nLet's bring it to the U.F.O.";
                txt[TX_OREWASTED] = "My storage is full - this ore is wasted";
                txt[TX_OREFULL] = "My storage is now full - let's head to the U.F.O.";
                txt[TX_TUTORIAL] = "Do you want to play the tutorial?";
                txt[TX_NEWGAME] = "Do you want to start a new game?";
                txt[TX_USEITEM] = "Use Item";
                txt[TX_LOADGAME] = "Load Game";
                txt[TX_LOAD] = "Load";
                txt[TX_DELETE] = "Delete";
                txt[TX_REALLYDELETE] = "Really delete this savegame?";
                txt[TX_REALLYLOAD] = "Really load this savegame?";
                txt[TX_TOOEXPENSIVE] = "Not enough money";
                txt[TX_BUY] = "Purchase";
                txt[TX_NAMEROBOT] = "Name your robot:";
                txt[TX_LOADERROR] = "Error loading savegame";
                txt[TX_YESNEXT] = "YES! Next mine please!";
                txt[TX_RUNRUN] = "Run, %0, Run!";
                txt[TX_SOUNDS] = "Sounds";
                txt[TX_SHOP] = "Shop";
                txt[TX_SETTINGS] = "Settings";
                txt[TX_LETSGO] = "Let's go!";
                txt[TX_INVENTORY] = "Inventory";
                txt[TX_BNEWGAME] = "New Game";
                txt[TX_BRESTART] = "Restart Mine";
                txt[TX_BEXIT] = "Exit";
                txt[TX_BSAVE] = "Save Game";
                txt[TX_OVERWRITE] = "Save current game?";
                txt[TX_CURDEPTH] = "Current Depth";
                txt[TX_CURLEVEL] = "Current Level";
                txt[TX_DEATHS] = "Casualitites";
                txt[TX_CURDIAMOND] = "Diamond";
                txt[TX_CURRENTSTATS] = "This Mine";
                txt[TX_ALLTIMESTATS] = "Overall";
                txt[TX_MAXDEPTH] = "Max Depth";
                txt[TX_DIGGED] = "Digged";
                txt[TX_MAXMONEY] = "Income";
                txt[TX_DFALLEN] = "Drop";
                txt[TX_DCRUSHED] = "Crushed";
                txt[TX_DEXPLODED] = "Explosion";
                txt[TX_DENERGY] = "Battery";

                txt[TX_TAPEXIT] = "Tap to Exit";
                txt[TX_MINIMAP] = "MiniMap";
                txt[TX_VIBRATE] = "Vibrate";
                txt[TX_CAMTILT] = "3D Tilt";
                txt[TX_KEYSARROWS] = "Arrow Keys";
                txt[TX_KEYSWASD] = "WASD";
                txt[TX_KEYMAPPING] = "Key Mapping";
            }
        }
    }
}
