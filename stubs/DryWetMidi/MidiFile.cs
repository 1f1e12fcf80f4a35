// Replacement for Melanchall.DryWetMidi: reading a MIDI file (Core), its notes and tempo map (Interaction), note names (MusicTheory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melanchall.DryWetMidi.Interaction;
using NAudio.Midi;

namespace Melanchall.DryWetMidi.Core
{
    /// <summary>
    /// A MIDI file parsed by NAudio.Midi.
    /// </summary>
    public sealed class MidiFile
    {
        internal NAudio.Midi.MidiFile file;

        public static MidiFile Read(Stream stream)
        {
            return new MidiFile { file = new NAudio.Midi.MidiFile(stream, false) };
        }
    }
}

namespace Melanchall.DryWetMidi.MusicTheory
{
    public enum NoteName
    {
        C,
        CSharp,
        D,
        DSharp,
        E,
        F,
        FSharp,
        G,
        GSharp,
        A,
        ASharp,
        B
    }
}

namespace Melanchall.DryWetMidi.Interaction
{
    using Melanchall.DryWetMidi.MusicTheory;

    public sealed class Note
    {
        /// <summary>
        /// Start and end in ticks.
        /// </summary>
        public long Time { get; internal set; }
        public long EndTime { get; internal set; }
        public byte NoteNumber { get; internal set; }

        public NoteName NoteName
        {
            get { return (NoteName)(NoteNumber % 12); }
        }
    }

    /// <summary>
    /// Ticks per quarter note and the tempo changes, in microseconds per quarter note by tick.
    /// </summary>
    public sealed class TempoMap
    {
        internal int ticksPerQuarterNote;
        internal List<(long tick, int microsecondsPerQuarterNote)> changes;
    }

    public class MetricTimeSpan
    {
        public MetricTimeSpan(double totalSeconds)
        {
            TotalSeconds = totalSeconds;
        }

        public double TotalSeconds { get; }
    }

    public static class MidiFileExtensions
    {
        /// <summary>
        /// Each note-on paired with its note-off, in time order.
        /// </summary>
        public static ICollection<Note> GetNotes(this Core.MidiFile midiFile)
        {
            return midiFile.file.Events.SelectMany(track => track)
                .OfType<NoteOnEvent>()
                .Where(e => e.Velocity > 0 && e.OffEvent != null)
                .Select(e => new Note { Time = e.AbsoluteTime, EndTime = e.OffEvent.AbsoluteTime, NoteNumber = (byte)e.NoteNumber })
                .OrderBy(n => n.Time)
                .ThenBy(n => n.NoteNumber)
                .ToList();
        }

        public static TempoMap GetTempoMap(this Core.MidiFile midiFile)
        {
            return new TempoMap
            {
                ticksPerQuarterNote = midiFile.file.DeltaTicksPerQuarterNote,
                changes = midiFile.file.Events.SelectMany(track => track)
                    .OfType<TempoEvent>()
                    .Select(e => (e.AbsoluteTime, e.MicrosecondsPerQuarterNote))
                    .OrderBy(c => c.AbsoluteTime)
                    .ToList()
            };
        }
    }

    public static class TimeConverter
    {
        /// <summary>
        /// Ticks to seconds through every tempo change, at 120 BPM until the first.
        /// </summary>
        public static TTimeSpan ConvertTo<TTimeSpan>(long time, TempoMap tempoMap) where TTimeSpan : MetricTimeSpan
        {
            double microseconds = 0;
            long tick = 0;
            int tempo = 500000;
            foreach ((long at, int microsecondsPerQuarterNote) in tempoMap.changes.Where(c => c.tick < time))
            {
                microseconds += (double)(at - tick) * tempo / tempoMap.ticksPerQuarterNote;
                tick = at;
                tempo = microsecondsPerQuarterNote;
            }
            microseconds += (double)(time - tick) * tempo / tempoMap.ticksPerQuarterNote;
            return (TTimeSpan)new MetricTimeSpan(microseconds / 1e6);
        }
    }
}
