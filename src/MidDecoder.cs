/*
 * Reads a MIDI file from StreamingAssets at Start and turns its notes into timed key press and
 * release events for AutoInputManager. ReadFromFile loads the file into midiFile and copies its
 * notes into noteArray. Update then hands SaveData one note per frame. SaveData converts the
 * note's start and end to seconds with the file's tempo map. For notes in the 60 to 71 range whose
 * name has a key mapping, it appends a press event and a release event. Nothing is queued unless
 * the file loads and holds notes.
 */
using Melanchall.DryWetMidi.Core;
using Melanchall.DryWetMidi.Interaction;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class MidDecoder : MonoBehaviour
{
    [Header("midi文件名")]
    public string fileName;

    /// <summary>
    /// Kept after loading because SaveData needs its tempo map for every note.
    /// </summary>
    private MidiFile midiFile;
    private Note[] noteArray;
    /// <summary>
    /// Index of the next note to convert; only Update advances it, after SaveData has used it.
    /// </summary>
    private int noteIndex;
    // Start is called before the first frame update
    void Start()
    {
        ReadFromFile();
    }

    private void Update()
    {
        // Converts one note per frame, so a file with N notes takes N frames to queue; noteArray
        // stays null if loading failed or there were no notes, so it is checked first.
        if (noteArray != null && noteIndex < noteArray.Length)
        {
            SaveData();
            noteIndex++;
        }
    }

    //加载并读取midi文件内数据
    public void ReadFromFile()
    {
        // Fills midiFile, or leaves it null if reading failed, which the else branch below
        // reports.
        LoadMidiFile();
        if (midiFile != null)
        {
            var notes = midiFile.GetNotes();
            Debug.Log("Notes Count: " + notes.Count);
            if (notes.Count > 0)
            {
                // noteArray is only assigned when notes exist; an empty file leaves it null, which
                // Update checks.
                noteArray = new Note[notes.Count];
                
                // Copied into an array so that Update and SaveData can take the notes one at a
                // time by index.
                notes.CopyTo(noteArray, 0);
                Debug.Log("MIDI Notes Loaded: " + noteArray.Length);
            }
            else
            {
                Debug.LogWarning("No notes found in the MIDI file.");
            }
        }
        else
        {
            Debug.LogError("Failed to load MIDI file.");
        }
    }

    //加载midi文件
    private void LoadMidiFile()
    {
        // For a fileName of song this is the StreamingAssets path plus song.mid; the extension is
        // always appended, so fileName must not include it.
        string filePath = Path.Combine(Application.streamingAssetsPath, fileName + ".mid");

        // On Android StreamingAssets sits inside the compressed app package, so it is read through
        // UnityWebRequest; other platforms read it as an ordinary file.
        if (Application.platform == RuntimePlatform.Android)
        {
            var request = UnityWebRequest.Get(filePath);
            request.SendWebRequest();
            // Spins until the request finishes, so Start does not return, and the frame does not
            // advance, until the file has arrived or failed.
            while (!request.isDone) { }

            if (request.result == UnityWebRequest.Result.Success)
            {
                byte[] midiData = request.downloadHandler.data;
                // A parse error is logged and midiFile stays null.
                try
                {
                    using (var ms = new MemoryStream(midiData))
                    {
                        midiFile = MidiFile.Read(ms);
                        Debug.Log("MIDI file loaded successfully!");
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Error reading MIDI file: " + e.Message);
                }
            }
            else
            {
                Debug.LogError("Failed to load MIDI file: " + request.error);
            }
        }
        else
        {
            try
            {
                // A missing or unreadable file throws here and is logged by the catch below,
                // leaving midiFile null.
                byte[] midiData = File.ReadAllBytes(filePath);
                using (var ms = new MemoryStream(midiData))
                {
                    midiFile = MidiFile.Read(ms);
                    Debug.Log("MIDI file loaded successfully!");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error reading MIDI file: " + e.Message);
            }
        }
    }

    //储存数据
    private void SaveData()
    {
        // Update checks noteIndex against the array length before every call, so the index is
        // always in range here.
        var note = noteArray[noteIndex];

        // 获取键的按下时间（转换成秒）
        var pressTime = (float)TimeConverter.ConvertTo<MetricTimeSpan>(note.Time, midiFile.GetTempoMap()).TotalSeconds;

        // 获取键释放时间（同样转换为秒）
        var releaseTime = (float)TimeConverter.ConvertTo<MetricTimeSpan>(note.EndTime, midiFile.GetTempoMap()).TotalSeconds;


        // 只处理音符编号 60 到 71 之间的音符
        if (note.NoteNumber / 12 == 5)
        {
            // Integer division keeps only note numbers 60 to 71. For example, 62 gives 5 and,
            // being a D, maps to KeyCode.D, while 72 gives 6 and is skipped.
            KeyCode keyCode = NoteNameToKey(note.NoteName);
            // Names with no mapping return None and add nothing. Each mapped note adds two events,
            // a press at its start and a release at its end, both in seconds.
            if (keyCode != KeyCode.None)
            {
                // 按下事件
                AutoInputManager.Instance.noteEvents.Add(new AutoInputManager.NoteEvent
                {
                    triggerTime = pressTime,
                    keyCode = keyCode,
                    isPress = true
                });
                // 松开事件
                AutoInputManager.Instance.noteEvents.Add(new AutoInputManager.NoteEvent
                {
                    triggerTime = releaseTime,
                    keyCode = keyCode,
                    isPress = false
                });
            }    
        }

        // True only on the call for the last note, so the total is logged once, after every note
        // has been converted.
        if(noteIndex == noteArray.Length - 1)
        {
            Debug.Log("转换完成，总事件数：" + AutoInputManager.Instance.noteEvents.Count);
        }
    }

    /// <summary>
    /// 将 MIDI 中的音符名称转换为对应的 KeyCode
    /// </summary>
    private KeyCode NoteNameToKey(Melanchall.DryWetMidi.MusicTheory.NoteName noteName)
    {
        // Only four names are mapped: C to J and D to D, the keys the player states read for
        // attack and for jump or fly, plus E to F and F to K; every other name gives None.
        return noteName switch
        {
            Melanchall.DryWetMidi.MusicTheory.NoteName.C => KeyCode.J,
            Melanchall.DryWetMidi.MusicTheory.NoteName.D => KeyCode.D,
            Melanchall.DryWetMidi.MusicTheory.NoteName.E => KeyCode.F,
            Melanchall.DryWetMidi.MusicTheory.NoteName.F => KeyCode.K,
            _ => KeyCode.None
        };
    }
}
