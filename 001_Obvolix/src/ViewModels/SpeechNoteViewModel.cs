/*
 * Drives a voice-driven grade entry page: the user picks a class and a grade type, then speaks a
 * student's name, the grade and optionally a command word. The recognized text becomes a matched
 * Eleve and a numeric NoteValue that can be written to storage. beginSpeech runs each round as a
 * sequence of recognitions through the ISpeechToTextService obtained in OnAppearing, hands the
 * grade step to beginSpeechNote, and may start itself again from its finally block. findBest
 * matches names by combining word and whole-string similarity, both built on a
 * longest-common-subsequence ratio. saveNote either writes a term-specific column of the student's
 * Note row through reflection or inserts a new ObsNote row, and the IsLestening* flags with their
 * notifications keep the view in step with each phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Obvolix.Models;
using Obvolix.Services;
using Microsoft.Maui.ApplicationModel;
using System.Data.Common;
using static SQLite.SQLite3;
using Microsoft.Maui.Controls;
using System.Linq.Expressions;
using CommunityToolkit.Maui.Alerts;
using Microsoft.Maui.Media;
using System.Globalization;

namespace Obvolix.ViewModels
{
    /// <summary>
    /// ViewModel for Speech Note page
    /// </summary>
    [QueryProperty(nameof(idClaceStr), nameof(idClaceStr))]
    public class SpeechNoteViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only in OnAppearing once microphone permission is granted; while it is null,
        /// beginSpeech returns without listening.
        /// </summary>
        private ISpeechToTextService speechService;
        /// <summary>
        /// Query-string entry point for the class id. A value that is not a valid Guid is ignored
        /// and leaves the current class unchanged.
        /// </summary>
        public string idClaceStr
        {
            get { return _idclasse.ToString(); }
            set
            {
                if (Guid.TryParse(value, out Guid id))
                {
                    idclace = id;
                }
            }
        }

        private Guid _idclasse = Guid.Empty!;
        /// <summary>
        /// Accepts only ids of classes present in Classes, and ignores an unknown id. On a match it
        /// writes the backing field of SelectedIndexClasse directly rather than going through that
        /// setter, so getEleves loads the students once here. It then raises the change for
        /// SelectedIndexClasse so the picker shows the class.
        /// </summary>
        public Guid idclace
        {
            get
            {
                return _idclasse;
            }

            set
            {
                Classe? c = Classes.Where(c => c.Id == value).FirstOrDefault();
                if (c != null)
                {
                    _idclasse = value;
                    _selectedIndexClasse = Classes.IndexOf(c);
                    getEleves();
                    OnPropertyChanged(nameof(SelectedIndexClasse));
                }
            }
        }


        /// <summary>
        /// listes des classes disponibles 
        /// </summary>
        public List<Classe> Classes { get; set; } = Tools.AnneeEnCours != null ? Tools.AnneeEnCours.getClasses().Result : new List<Classe>();
        /// <summary>
        /// Candidate list for name matching in findBest. getEleves replaces it whenever the class
        /// changes, and OnAppearing fills it with the whole current year's students if it is still
        /// null.
        /// </summary>
        public List<Eleve> Eleves { get; set; }
        private int _selectedIndexClasse = -1;
        /// <summary>
        /// Picker index into Classes. A non-negative index selects that class's id. A negative
        /// index such as -1 clears the id to Guid.Empty, which makes getEleves load every student
        /// of the current year instead of one class.
        /// </summary>
        public int SelectedIndexClasse
        {
            get
            {
                return _selectedIndexClasse;
            }
            set
            {
                _selectedIndexClasse = value;
                if (_selectedIndexClasse >= 0)
                {
                    _idclasse = Classes[_selectedIndexClasse].Id;
                    getEleves();
                }
                else
                {
                    _idclasse = Guid.Empty;
                    getEleves();
                }
            }
        }
        /// <summary>
        /// Term number appended to a grade column name, so "NoteST" and 2 give "NoteST2". It is
        /// also compared with ObsNote.Trim, and it falls back to 1 when there is no current year.
        /// </summary>
        public int Trim { get; set; } = Tools.AnneeEnCours?.ActualTrim ?? 1;
        public bool IsLestening { get; private set; } = false;
        public string Matiere { get; set; } = Tools.FirstMatieres;
        /// <summary>
        /// True only when both a student and a grade have been recognized; saveNote checks it
        /// first.
        /// </summary>
        public bool CanSave => Eleve != null && NoteValue != null;
        public string SpeekedNote { get; set; } = string.Empty;
        /// <summary>
        /// When true, recognizing a student goes straight on to loading the old grade and listening
        /// for the new one. beginSpeech also restarts itself when no name was matched.
        /// </summary>
        public bool AutoSpeakNote { get; set; } = true;
        /// <summary>
        /// When true, once a student and grade are both set, beginSpeech listens once more for a
        /// command word that saves, discards or stops.
        /// </summary>
        public bool AutoSpeakSave { get; set; } = false;
        /// <summary>
        /// Gates SpeakText: when false, nothing is spoken.
        /// </summary>
        public bool SpeakNameAndNote { get; set; } = false;

        public List<TypeNote> TypeNotes { get; set; }

        /// <summary>
        /// One entry of the grade-type picker. It is either a fixed grade column identified by
        /// PropertyName, or an observation type backed by an ObsNoteStatic; saveNote and
        /// beginSpeech branch on IsObsNote.
        /// </summary>
        public class TypeNote
        {
            private ObsNoteStatic obsNote;
            public ObsNoteStatic ObsNote
            {
                get { return obsNote; }
                // Keeps the display text in step with the observation; a null observation gives an
                // empty NoteType.
                set
                {
                    obsNote = value;
                    NoteType = obsNote?.observation??string.Empty;
                }
            }

            public string NoteType { get; set; }
            public string PropertyName { get; set; }

            /// <summary>
            /// Column-backed type: PropertyName is the column prefix to which the term number is
            /// appended.
            /// </summary>
            public TypeNote(string noteType, string propertyName)
            {
                NoteType = noteType;
                PropertyName = propertyName;
            }

            /// <summary>
            /// Observation-backed type; PropertyName stays null.
            /// </summary>
            public TypeNote(ObsNoteStatic obs)
            {
                ObsNote = obs;
            }

            /// <summary>
            /// The picker displays items through this text.
            /// </summary>
            public override string ToString()
            {
                return NoteType;
            }

            public bool IsObsNote => ObsNote != null;
        }
        public TypeNote SelectedTypeNote { get; set; }
        public Eleve Eleve { get; private set; }

        /// <summary>
        /// Value already stored for the recognized student, shown before the new grade is dictated.
        /// For observation types it is the sum of the matching observations.
        /// </summary>
        public float? OldNote { get; set; }
        public float? NoteValue { get; private set; }
        public Command BeginSpeechCommand { get; }
        public Command CancelSpeechCommand { get; }
        public Command SaveNoteCommand { get; }
        


        /// <summary>
        /// True while the grade itself is being listened for; IsLesteningNom is derived from this
        /// flag and IsLestening.
        /// </summary>
        public bool IsLesteningNote { get; private set; }

        public bool IsLesteningNom => IsLestening && !IsLesteningNote;

        private bool isLesteningSave = false;
        public bool IsLesteningSave { get => isLesteningSave; set => isLesteningSave = value; }



        /// <summary>
        /// Both commands start asynchronous work without awaiting it: beginSpeech is async void,
        /// and the save lambda becomes an async void action inside the command.
        /// </summary>
        public SpeechNoteViewModel()
        {
            BeginSpeechCommand = new Command(beginSpeech);
            SaveNoteCommand = new Command(async () => await saveNote());

        }
        private SpeechOptions speechOptions;
        /// <summary>
        /// Speaks through the platform text-to-speech. The options are built on the first call and
        /// cached, preferring an installed locale whose language code begins with "ar" and
        /// otherwise using the default voice. An exception from SpeakAsync is caught and ignored,
        /// so callers continue whether or not anything was heard.
        /// </summary>
        public async Task SpeakText(string text)
        {
            if (!SpeakNameAndNote || string.IsNullOrWhiteSpace(text))
                return;
            if (speechOptions == null)
            {
                // إعداد اللغة العربية إن وجدت
                var locales = await TextToSpeech.Default.GetLocalesAsync();
                var arabicLocale = locales.FirstOrDefault(l => l.Language.StartsWith("ar", StringComparison.OrdinalIgnoreCase));
                if (arabicLocale != null)
                {
                    speechOptions = new SpeechOptions
                    {
                        Locale = arabicLocale
                    };
                }
                else
                {
                    speechOptions = new SpeechOptions();
                }
            }
            try
            {
                await TextToSpeech.Default.SpeakAsync(text, speechOptions);
            }
            catch (System.Exception)
            {
                // غالباً لا يوجد محرك كلام متاح على الجهاز
            }
        }
        private async Task saveNote()
        {
            // The two null checks that follow are already covered by CanSave.
            if (!CanSave)
                return;
            if (Eleve == null)
                return;
            if (NoteValue == null) 
                return;


            // Column-backed type: the grade goes into the first Note row for this student and
            // subject.
            if (!SelectedTypeNote.IsObsNote)
            {
                string noteProp = SelectedTypeNote.PropertyName;
                var models = await BaseModel<Note>.WhereAsync(n => n.ideleve == Eleve.Id && n.matiere == Matiere);
                Note? model = models.FirstOrDefault();
                // When no Note row exists, nothing is written and the recognized student and grade
                // stay set, so the pair remains on screen.
                if (model != null)
                {
                    // تعديل الخاصية
                    (model.GetType().GetProperty($"{noteProp}{Trim}"))?.SetValue(model, NoteValue);
                    await model.UpdateItemAsync();
                    // Clearing the pair lets the next beginSpeech round start by listening for a
                    // name.
                    Eleve = null;
                    NoteValue = null; OldNote = null;
                    OnPropertyChanged(nameof(Eleve));
                    OnPropertyChanged(nameof(NoteValue));
                    OnPropertyChanged(nameof(CanSave));
                    OnPropertyChanged(nameof(OldNote));
                }
            }
            else
            {
                // Observation type: each save inserts a new ObsNote row rather than updating an
                // existing one.
                ObsNoteStatic obs = SelectedTypeNote.ObsNote;
                // Convert.ToInt32 rounds a fractional grade such as 12.5 to a whole number instead
                // of truncating it.
                ObsNote note = new ObsNote()
                {
                    idEleve = Eleve.Id,
                    Note = Convert.ToInt32(NoteValue),
                    matiere = Matiere,
                    Date = DateTime.Now,
                    Observation = obs.observation,
                };
                await note.InsertAsync();

                Eleve = null;
                NoteValue = null; OldNote = null;
                OnPropertyChanged(nameof(Eleve));
                OnPropertyChanged(nameof(NoteValue));
                OnPropertyChanged(nameof(CanSave));
                OnPropertyChanged(nameof(OldNote));
            }
        }
        /// <summary>
        /// Returns the best-scoring student for the recognized text, or null when the list or text
        /// is empty or no score exceeds 0.25. Both sides are first normalized with NormalizeArabic.
        /// A student's score is 0.6 times the average of each spoken word's best LCS similarity to
        /// the student's words, plus 0.25 times the better whole-string similarity of "nom prenom"
        /// or "prenom nom", plus 0.15 times the share of exactly matching spoken words. Two spoken
        /// words equal to the student's surname and first name score 0.6 + 0.25 + 0.15 = 1.0.
        /// </summary>
        private Eleve findBest(string str)
        {
            if (Eleves == null || Eleves.Count == 0 || string.IsNullOrWhiteSpace(str))
                return null;

            // تنظيف النص المدخل (نزع همزات وأخطاء التشكيل)
            string normalizedSpoken = NormalizeArabic(str.Trim());

            // تقسيم النص المدخل إلى كلمات
            string[] spokenWords = normalizedSpoken.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Text made only of spaces leaves no words; returning here avoids dividing by zero
            // below.
            if (spokenWords.Length == 0)
                return null;

            var scored = Eleves.Select(e =>
            {
                string nom = NormalizeArabic(e.Nom ?? "");
                string prenom = NormalizeArabic(e.Prenom ?? "");
                // Trim stops a missing first or last name from leaving a stray space that would
                // lower the whole-string similarity.
                string full = (nom + " " + prenom).Trim();
                string revFull = (prenom + " " + nom).Trim();
                string[] studentWords = full.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                double simFull = CharacterSequenceSimilarity(full, normalizedSpoken);
                double simRev = CharacterSequenceSimilarity(revFull, normalizedSpoken);
                double baseSim = Math.Max(simFull, simRev);

                // احتساب مطابقة الكلمات: لكل كلمة من المدخل نبحث أفضل تطابق مع كلمات التلميذ
                double wordScore = 0;
                if (studentWords.Length > 0)
                {
                    foreach (var sw in spokenWords)
                    {
                        double best = 0;
                        foreach (var stw in studentWords)
                        {
                            double sim = CharacterSequenceSimilarity(sw, stw);
                            if (sim > best) best = sim;
                        }
                        wordScore += best;
                    }
                }
                // Divides by the number of spoken words, so extra unmatched words lower the score.
                // For example, two spoken words with best matches 1.0 and 0.5 give 1.5 / 2 = 0.75.
                // A student with no name words gets 0.
                double avgWordScore = studentWords.Length > 0 ? wordScore / spokenWords.Length : 0;

                // تطابق كلمات كاملة
                int exactMatches = spokenWords.Count(sw => studentWords.Any(stw => stw == sw));
                // For example, one exact word out of two spoken words gives 0.5.
                double exactRatio = (double)exactMatches / spokenWords.Length;

                // مجموع موزون
                double combined =
                    (avgWordScore * 0.6) +   // التقاط الكلمات المنطوقة
                    (baseSim * 0.25) +       // تشابه شامل
                    (exactRatio * 0.15);     // تطابق كلمات كاملة

                return new { Eleve = e, Score = combined };
            }).OrderByDescending(x => x.Score)
              .ToList();

            var best = scored.FirstOrDefault();
            // The list is sorted by descending score, so its first entry is the best, and ties
            // keep the order of Eleves. The score must be strictly above 0.25.
            if (best != null && best.Score > 0.25)
                return best.Eleve;

            return null;
        }

        /// <summary>
        /// Maps the alef variants onto bare alef, ta marbuta onto ha and alef maqsura onto ya, and
        /// removes the tatweel. Spellings that differ only in these letters then compare equal.
        /// </summary>
        private static string NormalizeArabic(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;
            return text
                .Replace('أ', 'ا')
                .Replace('إ', 'ا')
                .Replace('آ', 'ا')
                .Replace('ة', 'ه')
                .Replace('ى', 'ي')
                .Replace("ـ", "")
                .Trim();
        }


        /// <summary>
        /// Dynamic-programming longest common subsequence length. dp[i, j] holds the answer for the
        /// first i characters of a and the first j of b, so row and column 0 stay zero. Time and
        /// memory grow with a.Length times b.Length; "abcd" and "acd" give 3.
        /// </summary>
        public static int LongestCommonSubsequence(string a, string b)
        {
            int m = a.Length, n = b.Length;
            int[,] dp = new int[m + 1, n + 1];

            for (int i = 1; i <= m; i++)
            {
                for (int j = 1; j <= n; j++)
                {
                    if (a[i - 1] == b[j - 1])
                        dp[i, j] = dp[i - 1, j - 1] + 1;
                    else
                        dp[i, j] = Math.Max(dp[i - 1, j], dp[i, j - 1]);
                }
            }

            return dp[m, n];
        }

        /// <summary>
        /// Ratio of the LCS length to the longer string's length, between 0 and 1. Two empty
        /// strings give 0 instead of dividing by zero, and "abcd" against "acd" gives 3 / 4 = 0.75.
        /// </summary>
        public static double CharacterSequenceSimilarity(string a, string b)
        {
            int lcs = LongestCommonSubsequence(a, b);
            int maxLen = Math.Max(a.Length, b.Length);
            if (maxLen <= 0) return 0;
            return (double)lcs / maxLen;
        }

        /// <summary>
        /// Grows a substring of str1 one character at a time while str2 contains it, adding 2 to
        /// the power of its length at each step. On a miss it moves iStart forward by the failed
        /// length and resets the length to 1. For "abc" and "xbc", "a" misses, "b" adds 2 and "bc"
        /// adds 4, for a total of 6. Identical strings return 1.0 and blank input returns 0.0, so
        /// the score is not bounded by 1.
        /// </summary>
        public static double calcSimilar(string str1, string str2)
        {
            if (string.IsNullOrWhiteSpace(str1) || string.IsNullOrWhiteSpace(str2)) return 0.0;
            if (str1 == str2)
                return 1.0;
            int tailleMotMax = Math.Max(str1.Length, str2.Length);
            int lgmot = 1;
            int iStart = 0;
            double score = 0.0;

            while (iStart + lgmot <= str1.Length)
            {
                if (str2.Contains(str1.Substring(iStart, lgmot)))
                {
                    score += Math.Pow(2, lgmot);
                    lgmot++;
                }
                else
                {
                    iStart += lgmot;
                    lgmot = 1;
                }
            }

            return score;
        }

        /// <summary>
        /// One dictation round. With no student held, it listens for a name, matches it with
        /// findBest and, when AutoSpeakNote is set, loads the old value and listens for the grade.
        /// With a student already held, it listens only for the grade. When AutoSpeakSave is set,
        /// it then reads the grade back and listens for a command word. The finally block always
        /// resets the listening flags and starts a new, unawaited round when restart was set.
        /// </summary>
        private async void beginSpeech()
        {
            bool restart = false;
            try
            {
                // A grade type is required because both the old-value lookup and saving read
                // SelectedTypeNote.
                if (SelectedTypeNote == null)
                {
                    await Shell.Current.DisplayAlertAsync("إملاء النقاط", "يرجى إختيار نوع النقطة أولا", "موافق");
                    return;
                }
                if (speechService == null)
                    return;

                // Stops a second round from starting while one is listening; the service events
                // can also set this flag.
                if (IsLestening)
                    return;

                // بدء جلسة التعرف الصوتي

                if (Eleve != null && NoteValue != null)
                {
                    // A pair left from the previous round, for example after the discard command,
                    // is dropped so this round starts with a name.
                    Eleve = null;
                    NoteValue = null;
                    OldNote = null;
                    OnPropertyChanged(nameof(Eleve));
                    OnPropertyChanged(nameof(NoteValue));
                    OnPropertyChanged(nameof(CanSave));
                    OnPropertyChanged(nameof(OldNote));
                }

                IsLestening = true;
                OnPropertyChanged(nameof(IsLestening));
                if (Eleve == null)
                {

                    IsLesteningNote = false;
                    OnPropertyChanged(nameof(IsLesteningNote));
                    OnPropertyChanged(nameof(IsLesteningNom));

                    // The recognized text is shown in SpeekedNote even when it is empty.
                    var result1 = await speechService.RecognizeSpeechAsync();
                    SpeekedNote = result1;
                    OnPropertyChanged(nameof(SpeekedNote));
                    // Empty recognition ends the round without setting restart, so the loop stops
                    // until the user starts it again.
                    if (string.IsNullOrEmpty(result1))
                    {
                        await Shell.Current.DisplayAlertAsync("إملاء النقاط", "لم يتم التعرف على الكلام", "موافق");
                        IsLestening = false;
                        IsLesteningNote = false;
                        IsLesteningSave = false;
                        OnPropertyChanged(nameof(IsLestening));
                        OnPropertyChanged(nameof(IsLesteningSave));
                        OnPropertyChanged(nameof(IsLesteningNote));
                        OnPropertyChanged(nameof(IsLesteningNom));
                        return;
                    }

                    // البحث عن اسم التلميذ
                    Eleve = findBest(result1);
                    OnPropertyChanged(nameof(Eleve));
                    // Short pause after the matched student is shown, before the next listening
                    // step.
                    await Task.Delay(500);
                    // Without AutoSpeakNote the round ends after the name. Starting again then
                    // takes the else branch below and listens only for the grade.
                    if (Eleve != null)
                    if (AutoSpeakNote)
                    {
                        try
                        {
                            if (!SelectedTypeNote.IsObsNote)
                            {
                                string noteProp = SelectedTypeNote.PropertyName;
                                string propName = $"{noteProp}{Trim}";
                                // Note model
                                var notes = await BaseModel<Note>.WhereAsync(n => n.ideleve == Eleve.Id && n.matiere == Matiere);
                                var noteModel = notes.FirstOrDefault();
                                if (noteModel != null)
                                {
                                    // Reads the same term-specific column that saveNote would
                                    // write; a missing property or a non-float value gives null.
                                    OldNote = noteModel.GetType().GetProperty(propName)?.GetValue(noteModel) as float?;
                                }
                                else
                                {
                                    OldNote = null;
                                }
                            }
                            else
                            {
                                // For an observation type, the observation text is the filter, and
                                // entries from other terms or with other texts are excluded before
                                // their notes are summed.
                                string obsProp = SelectedTypeNote.ObsNote?.observation ?? SelectedTypeNote.PropertyName;
                                var obsList = await BaseModel<ObsNote>.WhereAsync(obs => obs.idEleve == Eleve.Id && obs.matiere == Matiere);
                                var filtered = obsList.Where(obs => obs.Trim == Trim && (string.IsNullOrEmpty(obsProp) || obs.Observation == obsProp)).ToList();
                                if (filtered.Any())
                                {
                                    // For example, observation notes of 2 and 3 in this term give
                                    // 5.
                                    OldNote = filtered.Sum(o => o.Note);
                                }
                                else
                                {
                                    OldNote = null;
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                            // A failure while reading the old value only leaves OldNote empty;
                            // listening for the grade still follows.
                            OldNote = null;
                        }

                        OnPropertyChanged(nameof(OldNote));

                        IsLesteningNote = true;
                        OnPropertyChanged(nameof(IsLesteningNote));
                        OnPropertyChanged(nameof(IsLesteningNom));


                        await beginSpeechNote();
                    }



                }
                else
                {

                    // A student is already held from an earlier round, so only the grade is
                    // listened for.
                    IsLesteningNote = true;
                    OnPropertyChanged(nameof(IsLesteningNote));
                    OnPropertyChanged(nameof(IsLesteningNom));


                    await beginSpeechNote();


                }


                // No student matched: with AutoSpeakNote, the finally block restarts the round to
                // listen for a name again.
                if (Eleve == null && AutoSpeakNote)
                {

                    restart = true;
                    return;
                }
                // قراءة النقطة المدخلة
                if (NoteValue == null)
                {
                    // A grade that did not parse gets one more listening attempt, and the round
                    // then ends without restart.
                    if (AutoSpeakNote)
                    {
                        await beginSpeechNote();

                        return;
                    }
                }

                // الانتقال المباشر للتعرف على الحفظ
                if (Eleve != null)
                    if (NoteValue != null)
                        if (AutoSpeakSave)
                        {

                            // Whether the grade is read back depends on SpeakNameAndNote, which
                            // SpeakText checks.
                            if (Eleve != null)
                                if (NoteValue != null)
                                    await SpeakText(NoteValue.ToString());
                            IsLesteningSave = true;
                            OnPropertyChanged(nameof(IsLesteningSave));
                            // The reply is compared exactly with three fixed words; any other text
                            // ends the round without saving and without restart.
                            var resultSave = await speechService.RecognizeSpeechAsync();
                            IsLesteningSave = false;
                            OnPropertyChanged(nameof(IsLesteningSave));
                            Console.WriteLine(resultSave);

                            if (resultSave == "حفظ")
                            {
                                // saveNote clears the student, so the restarted round listens for
                                // a new name.
                                await saveNote();
                                restart = true;


                            }
                            else if (resultSave == "إلغاء")
                            {
                                // The pair is kept here, and the restarted round clears it at its
                                // start.
                                await Task.Delay(500);
                                restart = true;
                            }
                            else if (resultSave == "توقف")
                            {
                                // لا تفعل شيئًا
                                return;
                            }
                        }
            }
            catch (Exception ex)
            {
                // The exception is swallowed; the finally block still resets the flags and
                // restarts only if restart was already set.
                return;
            }
            finally
            {

                // انتهاء جلسة التعرف
                IsLestening = false;
                IsLesteningNote = false;
                IsLesteningSave = false;
                OnPropertyChanged(nameof(IsLesteningSave));
                OnPropertyChanged(nameof(IsLestening));
                OnPropertyChanged(nameof(IsLesteningNote));
                OnPropertyChanged(nameof(IsLesteningNom));
                OnPropertyChanged(nameof(CanSave));
                // Not awaited: beginSpeech is async void, so the new round runs on its own while
                // this one returns.
                if (restart)
                    beginSpeech();
            }


        }
        /// <summary>
        /// Listens for the grade and parses it into NoteValue. A reply containing a fixed fragment
        /// clears the student and leaves NoteValue as it was, and a null reply also leaves
        /// NoteValue unchanged.
        /// </summary>
        private async Task beginSpeechNote()
        {
            // قراءة النقطة
            IsLesteningNote = true;
            OnPropertyChanged(nameof(IsLesteningNote));
            OnPropertyChanged(nameof(IsLesteningNom));
            string result;
            result = await speechService.RecognizeSpeechAsync();

            SpeekedNote = result;
            OnPropertyChanged(nameof(SpeekedNote));

            if (result != null)
            {
                // A substring check, so the fragment matches anywhere in the reply.
                if (result.Contains("لغاء"))
                {
                    Eleve = null;
                    OnPropertyChanged(nameof(Eleve));
                    return;
                }
                // Normalizes the spoken grade before parsing: ":30" becomes a half, spaces and
                // dots become the comma decimal separator, and number words become digits. Longer
                // word forms are replaced before their shorter stems so no letter is left beside
                // the digit. For example, "12:30" becomes "12.5", then "12,5", and parses to 12.5;
                // "12 5" gives the same result.
                result = result.Replace(":30", ".5").Replace(" ", ".").Replace('.', ',')
                    .Replace("ة", "ه")
                    .Replace("تسعه", "9")
                    .Replace("ثمانيه", "8")
                    .Replace("سبعه", "7")
                    .Replace("سته", "6")
                    .Replace("خمسه", "5")
                    .Replace("أربعه", "4")
                    .Replace("رابعة", "4")
                    .Replace("رابعه", "4")
                    .Replace("ثلاثه", "3")
                    .Replace("ثلاث", "3")
                    .Replace("اثنان", "2")
                    .Replace("زوز", "2")
                    .Replace("واحده", "1")
                    .Replace("واحد", "1")
                    .Replace("صفر", "0");
                // Parsed with comma as the decimal separator whatever the device culture. On
                // failure NoteValue becomes null.
                if (float.TryParse(result, NumberStyles.Float, new NumberFormatInfo { NumberDecimalSeparator = "," }, out float noteval))
                {
                    NoteValue = noteval;
                }
                else
                {
                    NoteValue = default;
                }
            }


            // العودة مباشرةً إلى beginSpeech، التي ستتعامل مع حالة NoteValue != null
            IsLesteningNote = false;
            OnPropertyChanged(nameof(IsLesteningNote));
            OnPropertyChanged(nameof(IsLesteningNom));
            OnPropertyChanged(nameof(NoteValue));
            OnPropertyChanged(nameof(CanSave));
        }
        /// <summary>
        /// Loads the students of the selected class, or all students of the current year when no
        /// class is selected, or null when there is no current year. Being async void, it returns
        /// to callers before Eleves is replaced, and it raises no change notification for Eleves.
        /// </summary>
        private async void getEleves()
        {
            if (_idclasse == Guid.Empty)
            {
                Eleves = Tools.AnneeEnCours != null ? await Tools.AnneeEnCours.getEleves() : null;
            }
            else
                Eleves = await BaseModel<Eleve>.WhereAsync(e => e.idClasse == _idclasse);
        }

        /// <summary>
        /// Mirrors the recognizer's own end of speech onto IsLestening, independently of the round
        /// logic in beginSpeech.
        /// </summary>
        private void SpeechService_OnEndOfSpeech(object? sender, EventArgs e)
        {
            IsLestening = false;
            OnPropertyChanged(nameof(IsLestening));
        }

        private void SpeechService_OnBeginningOfSpeech(object? sender, EventArgs e)
        {
            IsLestening = true;
            OnPropertyChanged(nameof(IsLestening));
        }
        /// <summary>
        /// Requests the microphone permission only when it is not already granted, and returns the
        /// final status.
        /// </summary>
        private async Task<PermissionStatus> CheckAndRequestMicrophonePermissionAsync()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Microphone>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.Microphone>();
            }
            return status;
        }
        /// <summary>
        /// Rebuilds the grade-type list on each appearance: one fixed column first, then one entry
        /// per ObsNoteStatic row, then two more fixed columns.
        /// </summary>
        public override async Task OnAppearing()
        {
            TypeNotes = new List<TypeNote>()
            {
                new TypeNote("التقويم المستمر","NoteST")
            };
            foreach (var item in await BaseModel<ObsNoteStatic>.GetDataAsync())
            {
                TypeNotes.Add(new TypeNote(item));
            }
            TypeNotes.Add(new TypeNote("الفرض","NoteDT"));
            TypeNotes.Add(new TypeNote("الإختبار","NoteExT"));
            OnPropertyChanged(nameof(TypeNotes));
            // طلب إذن الميكروفون
            PermissionStatus hasPermission = await CheckAndRequestMicrophonePermissionAsync();

            // When permission is refused, the speech service is never obtained, so beginSpeech
            // later returns without listening.
            if (hasPermission != PermissionStatus.Granted)
            {
                await Shell.Current.DisplayAlert("إملاء النقاط", "يجب السماح باستخدام الميكروفون لاتخدام الكلام", "موافق");

                return;
            }

            // تفعيل الخدمة
            speechService = DependencyService.Get<ISpeechToTextService>();
            // Handlers are attached only when an implementation was returned.
            if (speechService != null)
            {
                speechService.OnBeginningOfSpeech += SpeechService_OnBeginningOfSpeech;
                speechService.OnEndOfSpeech += SpeechService_OnEndOfSpeech;
                speechService.OnError += SpeechService_OnError;
            }
            // Falls back to the whole current year's students when no class selection has loaded a
            // list yet.
            if (Eleves == null && Tools.AnneeEnCours != null)
                Eleves = await Tools.AnneeEnCours.getEleves();
        }

        /// <summary>
        /// Shows the service's error text in a short toast; the running round is not stopped here.
        /// </summary>
        private async void SpeechService_OnError(object? sender, string e)
        {
            await Toast.Make("حدث خطأ:\n" + e, CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
        }
       
       
    }
}
