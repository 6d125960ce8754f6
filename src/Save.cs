/*
 * Writes and reads single values and fixed-length arrays to a Godot FileAccess in a compact binary
 * form, and widens arrays whose length changed between save versions. Each Save method has a
 * matching Load method that must be called in the same order and with the same count, because the
 * stream carries no field tags. Every single-value Load returns 0, false or a zero BigInteger once
 * the end of file is reached, so fields missing from the end of a file load as defaults.
 */
using Godot;
using System;
using System.Numerics;

/// <summary>
/// Declare all Read/Writes AsType here.
/// Handle loading older savegame save compatibility in this method.
/// To save an entire array, use the prebuilt functions with array in name.
/// To save single values, use the loose versions. 
/// </summary>
public class Save {

    /// <summary>
    /// Added before an int or long is stored as unsigned and subtracted on load, so small negatives
    /// round-trip. Example: -5 is stored as 65531 and read back as 65531 - 65536 = -5.
    /// </summary>
    private const int INT_OFFSET = 65536;

    internal static void SaveBigInteger(FileAccess fileHandle, BigInteger bigIntegerToSave) {

        // ToByteArray gives little-endian two's-complement bytes, so the sign travels with the
        // data; the 32-bit length prefix tells LoadBigInteger how many bytes to take back.
        byte[] saveData = bigIntegerToSave.ToByteArray();

        fileHandle.Store32((uint)saveData.Length);
        fileHandle.StoreBuffer(saveData);
    }

    internal static BigInteger LoadBigInteger(FileAccess fileHandle) {
        // At end of file the length prefix is not read, so a missing value comes back as zero.
        if (fileHandle.EofReached()) {
            return new BigInteger(0);
        }

        uint read32 = fileHandle.Get32();

        return new BigInteger(fileHandle.GetBuffer(read32));
    }

    /// <summary>
    /// Writes exactly fixedSize entries whatever the array's length, so the array needs at least
    /// that many, and the loader must pass the same count.
    /// </summary>
    internal static void SaveBigIntegerArray(FileAccess fileAccess, BigInteger[] arrayToSave, int fixedSize) {
        for (int i = 0; i < fixedSize; i++) {
            SaveBigInteger(fileAccess, arrayToSave[i]);
        }
    }

    internal static BigInteger[] LoadBigIntegerArray(FileAccess fileAccess, int fixedSize) {
        BigInteger[] tempArray = new BigInteger[fixedSize];
        for (int i = 0; i < fixedSize; i++) {
            tempArray[i] = LoadBigInteger(fileAccess);
        }

        return tempArray;
    }

    internal static void SaveDouble(FileAccess fileHandle, double doubleToSave) {
        fileHandle.StoreDouble(doubleToSave);
    }

    internal static double LoadDouble(FileAccess fileHandle) {
        if (fileHandle.EofReached()) {
            return 0;
        }

        return fileHandle.GetDouble();
    }

    internal static void SaveDoubleArray(FileAccess fileAccess, double[] arrayToSave, int fixedSize) {
        for (int i = 0; i < fixedSize; i++) {
            SaveDouble(fileAccess, arrayToSave[i]);
        }
    }

    internal static double[] LoadDoubleArray(FileAccess fileAccess, int fixedSize) {
        double[] tempArray = new double[fixedSize];
        for (int i = 0; i < fixedSize; i++) {
            tempArray[i] = LoadDouble(fileAccess);
        }

        return tempArray;
    }

    internal static void SaveLong(FileAccess fileHandle, long longToSave) {
        fileHandle.Store64((ulong)(longToSave + INT_OFFSET));
    }

    internal static long LoadLong(FileAccess fileHandle) {
        if (fileHandle.EofReached()) {
            return 0;
        }

        // Get64 returns an unsigned value; casting to long and then removing the offset reverses
        // SaveLong.
        return (long)fileHandle.Get64() - INT_OFFSET;
    }

    internal static void SaveLongArray(FileAccess fileAccess, long[] arrayToSave, int fixedSize) {
        for (int i = 0; i < fixedSize; i++) {
            SaveLong(fileAccess, arrayToSave[i]);
        }
    }

    internal static long[] LoadLongArray(FileAccess fileAccess, int fixedSize) {
        long[] tempArray = new long[fixedSize];
        for (int i = 0; i < fixedSize; i++) {
            tempArray[i] = LoadLong(fileAccess);
        }

        return tempArray;
    }

    internal static void SaveInt(FileAccess fileHandle, int intToSave) {
        fileHandle.Store32((uint)(intToSave + INT_OFFSET));
    }

    internal static int LoadInt(FileAccess fileHandle) {
        if (fileHandle.EofReached()) {
            return 0;
        }

        return (int)fileHandle.Get32() - INT_OFFSET;
    }

    internal static void SaveIntArray(FileAccess fileAccess, int[] arrayToSave, int fixedSize) {
        for (int i = 0; i < fixedSize; i++) {
            SaveInt(fileAccess, arrayToSave[i]);
        }
    }

    internal static int[] LoadIntArray(FileAccess fileAccess, int fixedSize) {
        int[] tempArray = new int[fixedSize];
        for (int i = 0; i < fixedSize; i++) {
            tempArray[i] = LoadInt(fileAccess);
        }

        return tempArray;
    }

    internal static void SaveBool(FileAccess fileHandle, bool boolToSave) {
        // Stored as one byte; LoadBool treats any nonzero byte as true.
        fileHandle.Store8((byte)(boolToSave ? 1 : 0));
    }

    internal static bool LoadBool(FileAccess fileHandle) {
        if (fileHandle.EofReached()) {
            return false;
        }

        return fileHandle.Get8() > 0;
    }

    internal static void SaveBoolArray(FileAccess fileAccess, bool[] arrayToSave, int fixedSize) {
        for (int i = 0; i < fixedSize; i++) {
            SaveBool(fileAccess, arrayToSave[i]);
        }
    }

    internal static bool[] LoadBoolArray(FileAccess fileAccess, int fixedSize) {
        bool[] tempArray = new bool[fixedSize];
        for (int i = 0; i < fixedSize; i++) {
            tempArray[i] = LoadBool(fileAccess);
        }

        return tempArray;
    }

    /// <summary>
    /// Reads an array whose stored length depends on the file's version. Files at or below
    /// lastOldVersion hold OLD_COUNT entries; the result always has NEW_COUNT. Example: OLD_COUNT
    /// 3, NEW_COUNT 5 and an old file read three values, then fill indexes 3 and 4 with
    /// defaultValue.
    /// </summary>
    internal static T[] HandleVersionArrayChange<T>(
        Func<FileAccess, int, T[]> loadArray,
        FileAccess fileHandle, 
        uint lastOldVersion, 
        int OLD_COUNT,
        int NEW_COUNT,
        uint saveFileVersion,
        T defaultValue
    ) {

        // Assumption: if it is a more modern version, something is wrong
        // This should be handled as if it were up to date. (No upconversion required)
        if (saveFileVersion > lastOldVersion) {
            // Files newer than lastOldVersion were written with NEW_COUNT entries, so no widening
            // is needed.
            return loadArray(fileHandle, NEW_COUNT);
        }

        // Load with the older count to avoid data corruption
        T[] tempArray = loadArray(fileHandle, OLD_COUNT);

        // Create new array with new count
        T[] castingArray = new T[NEW_COUNT];

        // Copy over data, using default values for addition data.
        for (int i = 0; i < castingArray.Length; i++) {
            // Reading all OLD_COUNT entries first keeps the file position right for the next
            // field; if OLD_COUNT exceeds NEW_COUNT the surplus entries are read and dropped.
            if (i < tempArray.Length) {
                castingArray[i] = tempArray[i];
            } else {
                castingArray[i] = defaultValue;
            }
        }

        return castingArray;
    }
}
