/*
 * Measurement holds one reading's metadata and converts it to and from a fixed binary layout. The
 * layout is a version byte, an 8-byte tick count, two 16-byte GUIDs, five length-prefixed UTF-8
 * strings, a 4-byte float and two 8-byte longs. FromStream reads the fields in exactly the order
 * ToStream writes them, so the two must change together. App is a set of overridable hooks around
 * a measurement, and its BuildSpectra hands the measurement to each of that measurement's models.
 * Model holds per-model settings and applies a linear bias correction to its prediction.
 */
using System;
using System.IO;

namespace Common {
  public class Measurement {
    public byte BinaryFormatVersion = 0;
    public DateTime Timestamp = DateTime.MinValue;
    public Guid MeasurementID = Guid.NewGuid();
    public Guid AppID = Guid.NewGuid();
    public string FirmwareVersion = "";
    public string DeviceID = "";
    public string AppName = "";
    public string Tags = "";
    public float PCBTemperature = 0.0f;
    public string Lot = "";
    public string Filename = "";
    public long TextFileStartPos = 0;
    public long TextFileEndPos = 0;
    public Model[] Models = new Model[0];

    /// <summary>
    /// The write order here is the binary layout. The strings go FirmwareVersion, DeviceID,
    /// AppName, Lot, Tags, so Lot comes before Tags, unlike the field declarations. Multi-byte
    /// numbers use BitConverter's platform byte order.
    /// </summary>
    public virtual void ToStream(Stream aStream) {
      aStream.WriteByte(BinaryFormatVersion);
      // don't bother to delimit - term is always the same size - and type is self-indicating
      aStream.Write(BitConverter.GetBytes(Timestamp.Ticks), 0, 8);
      // don't bother to delimit - term is always the same size - and type is self-indicating
      aStream.Write(MeasurementID.ToByteArray(), 0, 16);
      // don't bother to delimit - term is always the same size - and type is self-indicating
      aStream.Write(AppID.ToByteArray(), 0, 16);
      // The length prefix is one byte, so at most 255 bytes of each UTF-8 encoding are written
      // and every later field stays in step.
      WriteString(aStream, FirmwareVersion);
      WriteString(aStream, DeviceID);
      WriteString(aStream, AppName);
      WriteString(aStream, Lot);
      WriteString(aStream, Tags);
      // A float converts to 4 bytes, which FromStream reads back with a 4-byte buffer.
      byte[] aBytes = System.BitConverter.GetBytes(PCBTemperature);
      aStream.Write(aBytes, 0, aBytes.Length);
      aStream.Write(BitConverter.GetBytes(TextFileStartPos), 0, 8);
      aStream.Write(BitConverter.GetBytes(TextFileEndPos), 0, 8);
    }

    /// <summary>
    /// Writes a one-byte length and at most 255 bytes of the UTF-8 encoding of aValue.
    /// </summary>
    protected static void WriteString(Stream aStream, string aValue) {
      // For a 300-byte encoding, the length byte is 255 and bytes 0 to 254 follow. For an empty
      // string, only a single zero byte is written.
      byte[] aBytes = System.Text.Encoding.UTF8.GetBytes(aValue);
      aStream.WriteByte((byte)Math.Min(aBytes.Length, 255));
      aStream.Write(aBytes, 0, Math.Min(aBytes.Length, 255));
    }

    public virtual void FromBytes(byte[] aData) {
      // Parsing starts at offset 0 of the array, and any bytes after the last long are ignored.
      FromStream(new System.IO.MemoryStream(aData));
    }

    public virtual void FromStream(Stream aStream) {
      // At end of stream ReadByte returns -1, which this cast turns into 255.
      BinaryFormatVersion = (byte)aStream.ReadByte();
      byte[] aBytes = new byte[8];
      aStream.Read(aBytes, 0, aBytes.Length);
      Timestamp = new DateTime(System.BitConverter.ToInt64(aBytes, 0));
      // The one 16-byte buffer is filled twice in a row, first for MeasurementID and then for
      // AppID.
      aBytes = new byte[16];
      aStream.Read(aBytes, 0, aBytes.Length);
      MeasurementID = new Guid(aBytes);
      aStream.Read(aBytes, 0, aBytes.Length);
      AppID = new Guid(aBytes);

      // Each string's length byte sizes its buffer, so a prefix of 0 gives an empty string. At end
      // of stream ReadByte gives -1, and creating the array then throws.
      aBytes = new byte[aStream.ReadByte()];
      aStream.Read(aBytes, 0, aBytes.Length);
      FirmwareVersion = new string(System.Text.Encoding.UTF8.GetChars(aBytes, 0, aBytes.Length));
      aBytes = new byte[aStream.ReadByte()];
      aStream.Read(aBytes, 0, aBytes.Length);
      DeviceID = new string(System.Text.Encoding.UTF8.GetChars(aBytes, 0, aBytes.Length));
      aBytes = new byte[aStream.ReadByte()];
      aStream.Read(aBytes, 0, aBytes.Length);
      AppName = new string(System.Text.Encoding.UTF8.GetChars(aBytes, 0, aBytes.Length));
      // Lot is read before Tags to match the order in ToStream.
      aBytes = new byte[aStream.ReadByte()];
      aStream.Read(aBytes, 0, aBytes.Length);
      Lot = new string(System.Text.Encoding.UTF8.GetChars(aBytes, 0, aBytes.Length));
      aBytes = new byte[aStream.ReadByte()];
      aStream.Read(aBytes, 0, aBytes.Length);
      Tags = new string(System.Text.Encoding.UTF8.GetChars(aBytes, 0, aBytes.Length));

      // The float and the two longs close the layout in the same order that ToStream ends with.
      aBytes = new byte[4];
      aStream.Read(aBytes, 0, aBytes.Length);
      PCBTemperature = System.BitConverter.ToSingle(aBytes, 0);
      aBytes = new byte[8];
      aStream.Read(aBytes, 0, aBytes.Length);
      TextFileStartPos = BitConverter.ToInt64(aBytes, 0);
      aBytes = new byte[8];
      aStream.Read(aBytes, 0, aBytes.Length);
      TextFileEndPos = BitConverter.ToInt64(aBytes, 0);
    }
  }

  /// <summary>
  /// Deriving from MarshalByRefObject lets callers in another application domain use an instance by
  /// reference. The base hooks do nothing or return defaults, and Models starts as null.
  /// </summary>
  public class App : System.MarshalByRefObject {
    public Guid ID = Guid.Empty;
    public DateTime BuildDate = DateTime.MinValue;
    public string Name = "";
    public string BootText = "";
    public Model[] Models;
    public string TextOutputFile = "";
    public bool ShowUploadToFruitMaps = false;
    public bool ExitAppMenu = false;
    public bool RepeatMeasurement = false;
    public virtual void Init() { }
    public virtual Measurement CreateMeasurement() { return new Measurement(); }
    public virtual void ShowMeasurementMenu() { }
    public virtual void ShowAppMenu() { }
    public virtual void ShowSplashScreen() { }
    /// <summary>
    /// The default reports success without collecting anything.
    /// </summary>
    public virtual bool CollectRawSpectra(Measurement aMeasurement) { return true; }
    public virtual void SaveMeasurement(Measurement aMeasurement) { } 
    public virtual void WriteToLog(Measurement aMeasurement) { } 
    public virtual void RemoveFromLog(Measurement aMeasurement) { } 
    /// <summary>
    /// This loops over the measurement's own Models, not App.Models. With Measurement's default
    /// empty array, the loop does nothing.
    /// </summary>
    public virtual void BuildSpectra(Measurement aMeasurement) {
      foreach (Model aModel in aMeasurement.Models) {
        aModel.BuildSpectra(aMeasurement);
      }
    }
    public virtual void SetPredictions(Measurement aMeasurement) { }
    public virtual void DeleteMeasurement(string aMeasurementFile) {
      File.Delete(aMeasurementFile);
    } 
    public virtual void DisplayMeasurement(Measurement aMeasurement) { } 
    public virtual void DisplayMeasurement(string aMeasurementFile, int aRecordNumber, int aRecordCount) { }
    public virtual void DisplayLot(string aFullLotPath, int aLotNumber, int aLotCount) { }
    public virtual void LoadOptions() { }
    public virtual void SaveOptions() { }
  }
  public class Model {
    public string TrainingDataFilePath;
    public int TrainingDataRecordCount;
    public string TrainingDataStatsFile;
    public Guid ID;
    public DateTime BuildDate;
    public string Name;
    public string PredictionName;
    public float PredictionValue;
    public float BiasCorrectionIntercept;
    public float BiasCorrectionSlope;
    public int TextOutputOrdinal;
    public int TextOutputDecimalPrecision;
    public int DisplayOrdinal;
    public int DisplayFormatDecimalPrecision;
    public float[] Wavelengths = new float[0];
    public float[] Spectra = new float[0];
    /// <summary>
    /// A slope of 1 and an intercept of 0 leave SetPrediction's value unchanged. Both ordinals
    /// start at -1.
    /// </summary>
    public Model() {
      ID = Guid.Empty;
      BuildDate = new DateTime(2001, 12, 20, 1, 1, 20);
      Name = "TestModel";
      PredictionName = "";
      PredictionValue = 0.0f;
      BiasCorrectionIntercept = 0.0f;
      BiasCorrectionSlope = 1.0f;
      TextOutputOrdinal = -1;
      TextOutputDecimalPrecision = 2;
      DisplayOrdinal = -1;
      DisplayFormatDecimalPrecision = 1;
    }
    public virtual void BuildSpectra(Measurement aMeasurement) { }
    /// <summary>
    /// For example, a value of 10 with slope 1.1 and intercept -0.5 becomes 10.5. Each call applies
    /// the correction again to the already-corrected value.
    /// </summary>
    public virtual void SetPrediction(Measurement aMeasurement) {
      PredictionValue = PredictionValue * BiasCorrectionSlope + BiasCorrectionIntercept;
    }
  }
}
