/*
 * Generates ten random comma-separated entries into the shared static list, then writes that same
 * list four ways under Application.persistentDataPath and prints a Stopwatch time for each: plain
 * lines, lines XORed character by character, a BinaryFormatter stream, and the same
 * BinaryFormatter bytes as one Base64 text line. The single Stopwatch is reset and restarted
 * around each step, so each printed time covers only that step. Because the list is static and
 * only appended to, a second Start in the same run adds ten more entries, and every file then
 * holds all of them.
 */
using UnityEngine;
using System.Collections.Generic;            // これは必ずかく
using System.IO;                            // これは必ずかく
using System.Runtime.Serialization.Formatters.Binary; // BinaryFormatterに必要
using System.Diagnostics;

public class SaveLoad : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; nothing in this class clears it.
    /// </summary>
    public static List<string> mylist = new List<string>();

    public Stopwatch time;
    /// <summary>
    /// Key XORed into every character by EncryptDecrypt.
    /// </summary>
    private int key = 129;
    
    void Start()
    {
        time = new Stopwatch();
        time.Start();

        for (int i = 0; i < 10; i++ )
        {
            string str = string.Empty;
            // Integer Random.Range excludes its upper bound, so num1 and num2 fall in 0 to 10 and
            // dir in 0 to 3; for example 4, 10 and 2 give the entry "4,10,2".
            int num1 = Random.Range(0,11);
            int num2 = Random.Range(0,11);
            int dir = Random.Range(0,4);
            str =  num1 + "," + num2 + "," + dir;
            mylist.Add(str);
        }
        time.Stop();
        print("Time to generate values" + time.Elapsed);

        time.Reset();
        time.Start();
        SaveInt();
        time.Stop();
        print("Int save time:" + time.Elapsed);

        time.Reset();
        time.Start();
        SaveXOR();
        time.Stop();
        print("XOR save time:" + time.Elapsed);

        time.Reset();
        time.Start();
        SaveBinaryFormatter();
        time.Stop();
        print("BF save time:" + time.Elapsed);

        time.Reset();
        time.Start();
        SaveBinaryFormatter64String();
        time.Stop();
        print("64 save time:" + time.Elapsed);

        time.Reset();
    }
    
    private void SaveInt()
    {
        StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/int.txt");
        
        for(int i = 0; i < mylist.Count; i++)
        {
            string str = mylist[i];
            writer.WriteLine (str);
            // Flushing after each line pushes it to the file before the next one is written.
            writer.Flush ();
            
        }
        writer.Close ();
    }

    private void SaveXOR()
    {
        StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/XOR.txt");
        
        for(int i = 0; i < mylist.Count; i++)
        {
            string str = mylist[i];
            writer.WriteLine (EncryptDecrypt(str));
            writer.Flush ();
            
        }
        writer.Close ();
    }

    /// <summary>
    /// XORs each UTF-16 char with key and returns the result; since XOR with the same key undoes
    /// itself, calling it on its own output gives back the input. The output has the input's
    /// length, and an empty string gives an empty string.
    /// </summary>
    public string EncryptDecrypt(string textToEncrypt)
    {
        System.Text.StringBuilder inSb = new System.Text.StringBuilder(textToEncrypt);
        System.Text.StringBuilder outSb = new System.Text.StringBuilder(textToEncrypt.Length);
        char c;
        for (int i = 0; i < textToEncrypt.Length; i++)
        {
            c = inSb[i];
            c = (char)(c ^ key);
            outSb.Append(c);
        }
        return outSb.ToString();
    }

    private void SaveBinaryFormatter()
    {
        BinaryFormatter bf = new BinaryFormatter ();
        FileStream fd = File.Create (Application.persistentDataPath + "/bf.txt");
        
        // Writes the whole List<string> as one binary object graph.
        bf.Serialize (fd, mylist);
        fd.Close ();
    }
    
    private void SaveBinaryFormatter64String()
    {
        BinaryFormatter bf = new BinaryFormatter ();
        StreamWriter writer = new StreamWriter (Application.persistentDataPath + "/64.txt");
        MemoryStream ms = new MemoryStream ();
        
        bf.Serialize (ms, mylist);
        
        // Serializes into memory first so the bytes can be stored as text; WriteLine then adds a
        // line terminator after the Base64 string.
        string result = System.Convert.ToBase64String (ms.ToArray ());
        
        writer.WriteLine (result);
        writer.Close ();
    }

    
    
    
}
