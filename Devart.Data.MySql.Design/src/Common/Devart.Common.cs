/*
 * Builds and checks encrypted license blocks. A byte value in the registry holds license data,
 * which ReadRegistryLicense validates in non-file mode against an 8-byte id derived from the
 * machine. CreateLicenseBlock wraps that data together with a component name, a flag byte and a
 * list of file names into a padded frame, then encrypts it and encodes it as Base64.
 * ValidateLicense in file mode unpacks such a frame and checks its length, footer, signature, file
 * list, names, flags and a date field. The cipher, the hardware id and magicByte are cached in
 * static fields shared by all instances.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using Devart.Cryptography;

namespace Devart.Common
{
  internal class LicenseChecker
  {
    #region Members
    /// <summary>
    /// This holds the 8-byte id once HardwareId has computed it. It then serves every later call
    /// and every instance.
    /// </summary>
    static byte[] hardwareBuffer;
    /// <summary>
    /// HardwareId sets this value: 4 on 64-bit processes, 0 otherwise, ORed with 1, 2 or 3
    /// depending on which registry source supplied the text. CreateLicenseBlock writes it into byte
    /// 27 of the rewritten data.
    /// </summary>
    static byte magicByte;
    protected static LicenseChecker sharedInstance;
    static CipherEngine cipherEngine;

    /// <summary>
    /// These virtual getters let a derived class supply its own cipher key, signature, registry
    /// path and list file name.
    /// </summary>
    protected virtual byte[] GetCipherKey()
    {
      return new byte[33];
    }

    /// <summary>
    /// The first 8 decrypted bytes of a license must equal this signature, or ValidateLicense
    /// returns 2.
    /// </summary>
    protected virtual byte[] GetMagicSignature()
    {
      return new byte[] { 0xE8, 0x2B, 0x55, 0xF4, 0xC8, 0x2B, 0x4D, 0xF0 };
    }

    protected virtual byte[] GetRegistryKeyPath()
    {
      return new byte[] {
                          0x42, 0xE0, 0xEA, 0x11, 0x0B, 0x87, 0x72, 0x54, 0x7F, 0x6C, 0x64, 0x3C, 0x07, 0x86, 0xCC, 0x76, 0xB1, 0x67, 0x97, 0x4C, 0x4F, 0xCE, 0xC0, 0xDC, 0x12, 0xE2, 0x46, 0x27, 0x1C, 0xF6, 0xD1, 0x14, 0x3E, 0x26, 0x54, 0xD5, 0x09, 0x27, 0x53, 0xEF
                        };
    }

    CipherEngine Cipher
    {
      get
      {
        // The engine is stored in a static field. As a result, the key from the first instance's
        // GetCipherKey is used by every instance after that.
        lock (this) {
          if (cipherEngine != null)
            return cipherEngine;

          cipherEngine = new CipherEngine();
          cipherEngine.SetKey(GetCipherKey());
          return cipherEngine;
        }
      }
    }

    public static LicenseChecker GetInstance()
    {
      lock (typeof(LicenseChecker)) {
        if (sharedInstance == null)
          sharedInstance = new LicenseChecker();
        return sharedInstance;
      }
    }
    #endregion
    #region Methods

    public LicenseChecker()
    {
    }

    /// <summary>
    /// Names the list file that ReadLicenseLines looks for, in the same directory as the file it is
    /// given.
    /// </summary>
    protected virtual string GetLicenseFileName()
    {
      byte[] data = new byte[] { 0x17, 0x5C, 0xEF, 0x95, 0xEB, 0x42, 0xBB, 0x41, 0x6C, 0xE2, 0x54, 0xCD, 0xBE, 0x8A, 0x44, 0x8B, 0x00, 0x0B, 0xE7, 0x74, 0xED, 0xCF, 0xC5, 0xE6 };
      return data.Descramble();
    }

    internal virtual string FormatMessage(int status, string component)
    {
      return "";
    }

    /// <summary>
    /// Returns null when fileName is empty or the list file is missing. Each line is cut to its
    /// file-name part and trimmed, and blank lines are skipped. For example, "bin\App.exe " becomes
    /// "App.exe".
    /// </summary>
    internal string[] ReadLicenseLines(string fileName)
    {
      if (fileName == null || fileName == "")
        return null;
      string productFilesListPath = Path.Combine(Path.GetDirectoryName(fileName), this.GetLicenseFileName());
      if (!File.Exists(productFilesListPath))
        return null;

      StreamReader sr = null;
      ArrayList alProductFiles = new ArrayList();
      try {
        sr = new StreamReader(productFilesListPath, Encoding.ASCII, true, 512);
        string line;
        while ((line = sr.ReadLine()) != null) {
          line = Path.GetFileName(line).Trim();
          if (line != "")
            alProductFiles.Add(line);
        }
      }
      finally {
        sr.Close();
      }
      return (string[])alProductFiles.ToArray(typeof(string));
    }
    
    public int CreateLicenseBlock(string name, string fileName, out string info, out string missedComponent)
    {
      missedComponent = null;
      MemoryStream ms = new MemoryStream();

      info = null;
      byte[] trialData = null;
      // When no registry key exists, info is null, so FromBase64String throws and the exception is
      // caught. trialData then stays null and the block carries no data.
      int lres = ReadRegistryLicense(out info, out missedComponent);
      try {
        trialData = Convert.FromBase64String(info);
      }
      catch {
      }

      // If the registry check passed but the text is not valid Base64, the result is turned into
      // failure code 2 with component "10".
      if (trialData == null && lres == 0) {
        missedComponent = "10";
        lres = 2;
      }

      int trialDataLength;
      if (trialData == null)
        trialDataLength = 0;
      else {
        // Only data that failed validation is rewritten. It is decrypted, bytes 19 to 26 get the
        // hardware id and byte 27 gets magicByte (0xff if there is no id), and then it is
        // re-encrypted. Data that passed is kept unchanged.
        if (lres != 0) {
          byte[] newTrialData = new byte[trialData.Length];

          Cipher.DecryptDynamic(trialData, 0, trialData.Length, newTrialData, 0, new byte[8]);

          byte[] hardwareId = HardwareId;

          if (hardwareId != null) {
            for (int i = 0; i < 8; i++)
              newTrialData[19 + i] = hardwareId[i];
            newTrialData[27] = magicByte;
          } else {
            newTrialData[27] = 0xff;
          }

          trialData = new byte[newTrialData.Length];
          Cipher.EncryptDynamic(newTrialData, 0, newTrialData.Length, trialData, 0, new byte[8]);
        }
        trialDataLength = trialData.Length;
      }

      // Frame header: bytes 0 and 1 are placeholders for the total length, filled in later; byte 2
      // is the format version, 2; bytes 3 and 4 hold the data length, low byte first.
      ms.WriteByte(0x00);
      ms.WriteByte(0x00);
      ms.WriteByte(0x02);
      ms.WriteByte((byte)(trialDataLength));
      ms.WriteByte((byte)(trialDataLength>>8));
      if (trialData != null)
        ms.Write(trialData, 0, trialDataLength);
      //write name of licensed component
      byte[] bytes = System.Text.Encoding.Default.GetBytes(name);
      // The name is cut to 255 bytes and zero-padded to a 256-byte field, so at least one zero
      // terminator always follows it.
      int maxSize = bytes.Length;
      if (maxSize > 255)
        maxSize = 255;
      ms.Write(bytes, 0, maxSize);
      for (int i = 0; i < 256 - maxSize; i++)
        ms.WriteByte((byte)0);
      //
      byte control = 0x5;
      switch (lres) {
        case 0: break;
        case 3: break;
        default: control |= 0x8; break;
      }
      ms.WriteByte(control);

      string[] files = this.ReadLicenseLines(fileName);
      int filesCount;
      if (files == null)
        filesCount = 0;
      else
        filesCount = files.Length;
      // The file count takes a single byte, followed by each name terminated by a zero byte.
      ms.WriteByte((byte)filesCount);
      for (int i = 0; i < filesCount; i++) {
        bytes = System.Text.Encoding.Default.GetBytes(files[i]);
        ms.Write(bytes, 0, bytes.Length);
        ms.WriteByte(0x00);
      }
      //
      int realLength = (int)((ms.Length + 2 - 1) / 8 + 1) * 8;

      while (ms.Length + 2 < realLength)
        ms.WriteByte(0x00);
      // The footer bytes are read back, low byte first, as 0xA953 at realLength-2 in
      // ValidateLicense.
      ms.WriteByte(0x53);
      ms.WriteByte(0xA9);

      byte[] buffer = new byte[ms.Length];
      ms.Seek(0, SeekOrigin.Begin);
      ms.Read(buffer, 0, buffer.Length);
      // The real length is patched into the copied buffer, not into the stream, before encryption.
      buffer[0] = (byte)(realLength);
      buffer[1] = (byte)(realLength>>8);
      //encryption
      CipherEngine crypto = this.Cipher;

      byte[] outputBuffer = new byte[buffer.Length];

      // The whole frame is encrypted, so the inner data is encrypted twice. ValidateLicense
      // decrypts the frame and then decrypts the inner data at offset 5.
      crypto.EncryptDynamic(buffer, 0, buffer.Length, outputBuffer, 0, new byte[8]);
      info = Convert.ToBase64String(outputBuffer, 0, outputBuffer.Length);

      return lres;
    }

    /// <summary>
    /// Returns 1 when the key is missing or its default value is not a byte array. Otherwise the
    /// bytes are Base64-encoded into info and validated in non-file mode with no name.
    /// </summary>
    public int ReadRegistryLicense(out string info, out string missedComponent)
    {
      missedComponent = null;
      info = null;
      byte[] bufferIn = null;
      byte[] buffer = GetRegistryKeyPath();
      RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(buffer.Descramble());
      if (registryKey == null)
        return 1;
      try {
        bufferIn = registryKey.GetValue(null) as byte[];
      }
      finally {
        registryKey.Close();
      }
      if (bufferIn == null)
        return 1;
      info = Convert.ToBase64String(bufferIn, 0, bufferIn.Length);
      int res = ValidateLicense(info, null, false, out missedComponent);
      return res;
    }

    /// <summary>
    /// Returns the text before the first zero byte found within maxSize. If no zero byte is found,
    /// lastChar stays 0 and the result is an empty string.
    /// </summary>
    string GetStringFromBytes(byte[] data, int start, int maxSize)
    {
      int lastChar = 0;
      for (int i = 0; i < maxSize; i++)
        if (data[start + i] == 0) {
          lastChar = i;
          break;
        }

      return System.Text.Encoding.Default.GetString(data, start, lastChar);
    }

    /// <summary>
    /// Takes the simple name (the text before the first comma of FullName) and adds the extension
    /// of Location, or of the manifest module's scope name when Location is empty. For example,
    /// "MyApp, Version=..." loaded from "MyApp.exe" gives "MyApp.exe".
    /// </summary>
    internal static string GetAssemblyFileName(Assembly asm)
    {
      string fullName = asm.FullName;
      string path = asm.Location;
      if (path == null || path == "")
        path = asm.ManifestModule.ScopeName;

      return fullName.Substring(0, fullName.IndexOf(',')) + System.IO.Path.GetExtension(path);
    }

    public int ValidateLicenseForAssembly(string licenseInfo, Assembly currentAssembly, bool licenseFile, out string asmname, out string missedComponent)
    {
      if (currentAssembly != null)
        asmname = currentAssembly.FullName.Substring(0, currentAssembly.FullName.IndexOf(','));
      else
        asmname = null;
      return ValidateLicense(licenseInfo, asmname, licenseFile, out missedComponent);
    }

    /// <summary>
    /// Return codes: 0 pass, 1 no input or no hardware id, 2 malformed or mismatched data, 3 date
    /// out of range, 4 special date without user config, 6 entry assembly rejected, 7 name
    /// mismatch, 8 flag 0x01 clear, 9 flag 0x08 set or inner data too short. missedComponent gets a
    /// digit string naming the check that failed, or a name.
    /// </summary>
    public int ValidateLicense(string licenseInfo, string currentFullName, bool licenseFile, out string missedComponent)
    {
      missedComponent = null;
      if (licenseInfo == null || licenseInfo == "")
        return 1;

      byte[] trialData = null;
      try {
        trialData = Convert.FromBase64String(licenseInfo);
      }
      catch {
      }
      if (trialData == null) {
        missedComponent = "1";
        return 2;
      }

      CipherEngine crypto = this.Cipher;

      byte[] buffer;
      byte[] resulBuffer = null;
      // In non-file mode, the input must be at least 48 bytes. It must decrypt to the signature,
      // then bytes 8 and 9 must be 0x01 and 0x08, and bytes 10 to 17 must match the hardware id.
      if (!licenseFile) {
        buffer = new byte[trialData.Length];
        if (trialData.Length < 48) {
          missedComponent = "2";
          return 2;
        }
        crypto.DecryptDynamic(trialData, 0, trialData.Length, buffer, 0, new byte[8]);
      }
      else {
        resulBuffer = new byte[trialData.Length];
        crypto.DecryptDynamic(trialData, 0, trialData.Length, resulBuffer, 0, new byte[8]);
        // In file mode, the little-endian length in bytes 0 and 1 must fit the buffer, the two
        // bytes ending at that length must form the footer, and the inner length in bytes 3 and 4
        // must be at least 48. The inner data is decrypted again from offset 5.
        int realLength = (resulBuffer[1] << 8) + resulBuffer[0];

        if (realLength > resulBuffer.Length) {
          missedComponent = "3";
          return 2;
        }
        int footer = (resulBuffer[realLength - 1] << 8) + resulBuffer[realLength - 2];
        if (footer != 0xA953) {
          missedComponent = "4";
          return 2;
        }
        int headerData = (resulBuffer[4] << 8) + resulBuffer[3];
        if(headerData < 48) {
          missedComponent = "4";
          return 9;
        }
        buffer = new byte[headerData];
        crypto.DecryptDynamic(resulBuffer, 5, buffer.Length, buffer, 0, new byte[8]);
      }

      byte[] trialSign = GetMagicSignature();
      for (int i = 0; i < trialSign.Length; i++) {
        if (trialSign[i] != buffer[i]) {
          missedComponent = "5";
          return 2;
        }
      }

      bool allowsByUserConfig = false;
      if (!licenseFile) {
        if (buffer[8] != 0x01 || buffer[9] != 0x08) {
          missedComponent = "6";
          return 2;
        }
        byte[] hardwareId = this.HardwareId;
        if (hardwareId == null || hardwareId.Length != 8)
          return 1;
        for (int i = 0; i < 8; i++) {
          if (buffer[i + 10] != hardwareId[i]) {
            missedComponent = "7";
            return 2;
          }
        }
        allowsByUserConfig = false;
      }
      else {
        // The inner data starts at 5, the 256-byte name field follows it, and then come the flag
        // byte, the file count and the names. Example: with 48 bytes of inner data, the name field
        // is at 53, the flags at 309, the count at 310 and the first file name at 311.
        int trialDataOffset = 5 + buffer.Length;
        int trialFileNameOffset = trialDataOffset + 256;
        allowsByUserConfig = (resulBuffer[trialFileNameOffset] & 0x02) != 0;

        // Format byte 0 is rejected, and the file list is read only for version 2 or higher.
        if (resulBuffer[2] == 0)
          return 2;

        int alc = 0;
        Assembly asm = Assembly.GetEntryAssembly();
        if (resulBuffer[2] >= 2) {
          int offsetForFileNames = trialFileNameOffset + 1;
          alc = resulBuffer[offsetForFileNames++];
          bool fileFound = false;
          if (alc > 0 && asm != null) {
            for (int i = 0; i < alc; i++) {
              string fileName = GetStringFromBytes(resulBuffer, offsetForFileNames, resulBuffer.Length - offsetForFileNames);
              // The offset moves past each name and its zero terminator. An empty entry moves it
              // by just the terminator.
              offsetForFileNames++;
              if (fileName != null && fileName != "") {
                offsetForFileNames += fileName.Length;

                if (String.Compare(fileName, GetAssemblyFileName(asm), true, CultureInfo.InvariantCulture) == 0) {
                  fileFound = true;
                  break;
                }
              }
            }
            // If the entry assembly is not listed, the result is 6 with its file name. With no
            // entry assembly, or with a count of zero, the list is not checked.
            if (!fileFound) {
              missedComponent = GetAssemblyFileName(asm);
              return 6;
            }
          }
        }

        byte[] alternativeName = new byte[] { 0x4F, 0x89, 0x24, 0x59, 0x55, 0x3B, 0x2A, 0x0D, 0x2A, 0x5F, 0x08, 0xCA, 0x06, 0xB6, 0x2B, 0x80 };
        bool allowsAlternativeName = (resulBuffer[trialFileNameOffset] & 0x04) != 0;
        // Without a file list, the entry assembly's simple name must equal currentFullName,
        // ignoring case.
        if (asm != null && alc == 0 && String.Compare(asm.GetName().Name, currentFullName, true, CultureInfo.InvariantCulture) != 0) {
          missedComponent = asm.GetName().Name;
          return 6;
        }

        // The stored name must match currentFullName, ignoring case, unless flag 0x04 is set and
        // currentFullName equals the one alternative name.
        string asmName = GetStringFromBytes(resulBuffer, trialDataOffset, 255);
        if (String.Compare(asmName, currentFullName, true, CultureInfo.InvariantCulture) != 0) {
          if (!allowsAlternativeName || String.Compare(currentFullName, alternativeName.Descramble(), true, CultureInfo.InvariantCulture) != 0) {
            missedComponent = currentFullName;
            return 7;
          }
        }

        if ((resulBuffer[trialFileNameOffset] & 0x01) == 0) {
          missedComponent = "Trial";
          return 8;
        }
        if ((resulBuffer[trialFileNameOffset] & 0x08) != 0)
          return 9;
      }

      // Reads an 8-byte double at offset 40 of the inner data, inside the 48-byte minimum. A value
      // strictly between 364999 and 365001 returns 0 only when user config is allowed; otherwise
      // it returns 4. Non-file mode never allows it.
      double checkDate = BitConverter.ToDouble(buffer, 40);

      DateTime dt = DateTime.Today;
      if (checkDate > 364999 && checkDate < 365001) {
        if (allowsByUserConfig)
          return 0;
        return 4;
      }

      bool validDate = true;
      // Otherwise, today minus the whole-day part plus 2 must fall in year 1900, month 1, day 30
      // or earlier. Any value outside the bounds, or any other resulting day, returns 3.
      if (checkDate < -657435 || checkDate > 2958466)
        validDate = false;
      else {
        dt = dt.AddDays(-(int)(checkDate) + 2);
        if (dt.Year != 1900 || dt.Month > 1 || dt.Day > 30)
          validDate = false;
      }

      if (!validDate)
        return 3;

      return 0;
    }

    /// <summary>
    /// Tries the registry locations listed for the process bitness and keeps the first string value
    /// found. Failing that, it concatenates three values from a fallback key, which opens the same
    /// scrambled path as the second list entry. If that key is also missing, it returns null
    /// without caching anything, so later calls try again. The text's bytes key a new cipher that
    /// encrypts a fixed 8-byte block, and the result is the cached id.
    /// </summary>
    byte[] HardwareId
    {
      get
      {
        lock (this) {
          if (hardwareBuffer != null)
            return hardwareBuffer;

          ArrayList RootManagersPath = new ArrayList();
          if (IntPtr.Size == 8) {
            RootManagersPath.Add(new byte[] { 0x89, 0x94, 0x8B, 0xB4, 0x8E, 0xCE, 0x3C, 0x10, 0x46, 0xD2, 0xA3, 0xF7, 0x9E, 0x76, 0xA3, 0xAC, 0x47, 0xB6, 0xAE, 0xEE, 0x67, 0xF4, 0xAD, 0x8C, 0xC6, 0x06, 0x2E, 0x87, 0xF0, 0x98, 0x5E, 0x01, 0xC1, 0x93, 0x66, 0x27, 0x19, 0xBD, 0x1E, 0x48, 0xA4, 0x5B, 0xF9, 0x76, 0x4B, 0x4E, 0x91, 0x9A, 0xA5, 0x95, 0x7C, 0x7A, 0x16, 0x64, 0x49, 0x1D });
            RootManagersPath.Add(new byte[] { 0x3A, 0xA7, 0x89, 0x7F, 0xBD, 0x14, 0x3C, 0xF0, 0x9A, 0x7C, 0x32, 0xBD, 0x8B, 0x80, 0xA8, 0x7D, 0x19, 0xF7, 0x07, 0x6E, 0x8A, 0x79, 0xA1, 0xD5, 0xB8, 0xF4, 0x26, 0xB0, 0x63, 0xF2, 0x95, 0x9C, 0x64, 0x51, 0xA4, 0x90, 0xF4, 0xB4, 0x43, 0xEB, 0xFC, 0x05, 0xDB, 0xB1, 0x24, 0xC5, 0x4E, 0xA5, 0x05, 0x08, 0x17, 0x1E, 0xE1, 0x05, 0xBD, 0x95, 0xBB, 0xCE, 0x31, 0xE2, 0x20, 0x74, 0x38, 0xBF });
          } else {
            RootManagersPath.Add(new byte[] { 0x67, 0x1A, 0xD1, 0x07, 0xAA, 0xD3, 0x32, 0x19, 0xC0, 0x0B, 0x50, 0x16, 0x21, 0x62, 0x06, 0xF1, 0x5F, 0xBC, 0x34, 0xBA, 0x20, 0xA7, 0x4E, 0xF6, 0x47, 0x51, 0x1F, 0x89, 0xC3, 0xA3, 0xF0, 0xCA, 0x85, 0x42, 0x39, 0x6D, 0x6E, 0xE0, 0x03, 0x5A, 0x7F, 0x34, 0x3E, 0xFD, 0xC1, 0xC0, 0x25, 0xAC });
            RootManagersPath.Add(new byte[] { 0x30, 0x24, 0x4F, 0x2F, 0x43, 0xA2, 0x87, 0x64, 0x87, 0xAF, 0x42, 0xAB, 0x94, 0x13, 0xE2, 0xE4, 0xA8, 0x68, 0x63, 0x7E, 0xA7, 0xCA, 0xDD, 0x29, 0xAA, 0x2B, 0xF5, 0x77, 0xE3, 0xF5, 0x05, 0xDE, 0x06, 0xF9, 0xD1, 0x1C, 0x19, 0x2A, 0xAF, 0xC6, 0xA5, 0xEF, 0x59, 0xE1, 0x17, 0xE5, 0xA8, 0xB8 });
          }
          string res = null;
          magicByte = (byte)(IntPtr.Size == 8 ? 4 : 0);
          for (int i = 0; i < RootManagersPath.Count; i++) {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(((byte[])RootManagersPath[i]).Descramble());
            if (rk == null)
              continue;
            try {
              byte[] valueName = new byte[] { 0x92, 0xD9, 0x21, 0x93, 0x3F, 0x31, 0x56, 0xA5, 0x89, 0xF4, 0x1D, 0x9E, 0xFE, 0x92, 0xA0, 0x68 };
              res = rk.GetValue(valueName.Descramble()) as string;
            }
            finally {
              rk.Close();
            }
            if (res != null) {
              // The first location found sets bit 1 and the second sets bit 2; the fallback sets
              // both.
              magicByte = (byte)(magicByte | (i + 1));
              break;
            }
          }
          if (res == null) {
            magicByte |= 0x03;
            byte[] Office = null;
            if (IntPtr.Size == 8) {
              Office = new byte[] { 0x3A, 0xA7, 0x89, 0x7F, 0xBD, 0x14, 0x3C, 0xF0, 0x9A, 0x7C, 0x32, 0xBD, 0x8B, 0x80, 0xA8, 0x7D, 0x19, 0xF7, 0x07, 0x6E, 0x8A, 0x79, 0xA1, 0xD5, 0xB8, 0xF4, 0x26, 0xB0, 0x63, 0xF2, 0x95, 0x9C, 0x64, 0x51, 0xA4, 0x90, 0xF4, 0xB4, 0x43, 0xEB, 0xFC, 0x05, 0xDB, 0xB1, 0x24, 0xC5, 0x4E, 0xA5, 0x05, 0x08, 0x17, 0x1E, 0xE1, 0x05, 0xBD, 0x95, 0xBB, 0xCE, 0x31, 0xE2, 0x20, 0x74, 0x38, 0xBF };
            } else {
              Office = new byte[] { 0x30, 0x24, 0x4F, 0x2F, 0x43, 0xA2, 0x87, 0x64, 0x87, 0xAF, 0x42, 0xAB, 0x94, 0x13, 0xE2, 0xE4, 0xA8, 0x68, 0x63, 0x7E, 0xA7, 0xCA, 0xDD, 0x29, 0xAA, 0x2B, 0xF5, 0x77, 0xE3, 0xF5, 0x05, 0xDE, 0x06, 0xF9, 0xD1, 0x1C, 0x19, 0x2A, 0xAF, 0xC6, 0xA5, 0xEF, 0x59, 0xE1, 0x17, 0xE5, 0xA8, 0xB8 };
            }
            RegistryKey keuy = Registry.LocalMachine.OpenSubKey(Office.Descramble());
            if (keuy == null)
              return null;
            try {
              byte[][] Params = new byte[][] { 
                new byte[] { 0x82, 0x54, 0xA0, 0xA7, 0x30, 0x19, 0xDF, 0xDB, 0xE5, 0xB3, 0x58, 0x49, 0xE8, 0x26, 0xF8, 0x25, 0x44, 0x4A, 0xD9, 0x39, 0xDA, 0x8C, 0x39, 0x45 },
                new byte[] { 0x2F, 0xC1, 0x0D, 0x09, 0x62, 0x8B, 0x1E, 0x31, 0x6E, 0x51, 0x34, 0x51, 0x22, 0xE0, 0xDE, 0xA5 },
                new byte[] { 0xC5, 0xCE, 0x1D, 0xAB, 0x16, 0xAF, 0x65, 0x9D, 0xD9, 0x16, 0x1C, 0x6C, 0x37, 0x29, 0xF2, 0x9B, 0x18, 0x2C, 0x34, 0x4E, 0xC9, 0x3E, 0x19, 0x02 }
              };
              res = "";
              for (int i = 0; i < Params.Length; i++) {
                object val = keuy.GetValue(Params[i].Descramble());
                if (val != null)
                  res += val.ToString();
              }
            }
            finally {
              keuy.Close();
            }
          }

          // Default encoding depends on the system code page, so the same registry text can give a
          // different id under another code page.
          byte[] buffrIn = Encoding.Default.GetBytes(res);
          if (buffrIn == null) return null;

          CipherEngine crypto = new CipherEngine();
          crypto.SetKey(buffrIn);
          hardwareBuffer = new byte[8];
          byte[] src = new byte[] { 0xA0, 0x9C, 0x7B, 0x8B, 0x2A, 0x38, 0x2B, 0x57 };
          crypto.EncryptDynamic(src, 0, src.Length, hardwareBuffer, 0, new byte[8]);
          return hardwareBuffer;
        }
      }
    }
    #endregion
  }
}
