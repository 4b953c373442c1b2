/*
 * Builds UTF-8 multipart/form-data request bodies. Byte-array values become file parts, using the
 * field name as the filename; any other value is sent as text through ToString. The body ends with
 * the closing boundary. RandomBoundary produces boundary strings made of random letters.
 */
using System;
using System.Text;
using System.IO;

public static class MultipartFormDataBuilder {

  private const string DOUBLE_DASH = "--"; 
  private const string NEWLINE = "\r\n";
  private const int ALPHABET_LENGTH = 'Z' - 'A' + 1; //26
  private const int ALPHABET_START = 'A';
  private const string TEXT_PARAMETER_FORM
          = "--{0}" + NEWLINE
          + "Content-Disposition: form-data; name=\"{1}\"" + NEWLINE + NEWLINE;
  private const string DATA_PARAMETER_FORM
          = "--{0}" + NEWLINE
          + "Content-Disposition: form-data; name=\"{1}\"; filename=\"{2}\";" + NEWLINE
          + "Content-Type: application/octet-stream" + NEWLINE + NEWLINE;


  static Encoding encoding = Encoding.UTF8;

  public static string RandomBoundary(int size, bool lowerCase) {
    StringBuilder builder = new StringBuilder();
    Random random = new Random();
    for (int i = 0; i < size; i++) {
      // NextDouble lies in [0,1). Multiplied by 26, plus 65 and floored, it gives a code from 65
      // to 90, 'A' to 'Z'. For example, 0.5 gives 13 + 65 = 78, 'N'.
      char character = Convert.ToChar(Convert.ToInt32(Math.Floor(ALPHABET_LENGTH * random.NextDouble() + ALPHABET_START)));
      builder.Append(character);
    }
    if (lowerCase) {
      return builder.ToString().ToLower();
    }
    return builder.ToString();
  }

  public static byte[] GetMultipartFormData(string[] names, object[] values, string boundary) {
    Stream formData = new MemoryStream();

    // Mismatched arrays throw before anything is written.
    if (names == null || values == null || names.Length != values.Length) {
      throw new ArgumentException();
    }

    for (int i = 0; i < names.Length; i++) {
      byte[] formName;
      byte[] formValue;

      // A pair with a null name or value is skipped and produces no part.
      if (values[i] == null || names[i] == null) {
        continue;
      }

      if (values[i] is byte []) {
        string dataFormString = String.Format(DATA_PARAMETER_FORM, boundary, names[i], names[i]);
        formName = encoding.GetBytes(dataFormString);
        formValue = values[i] as byte[];
      } else {
        string textFormString = String.Format(TEXT_PARAMETER_FORM, boundary, names[i]);
        formName = encoding.GetBytes(textFormString);
        formValue = encoding.GetBytes(values[i].ToString());
      }
      formData.Write(formName, 0, formName.Length);
      formData.Write(formValue, 0, formValue.Length);
      formData.Write(encoding.GetBytes(NEWLINE), 0, NEWLINE.Length);
    }

    // Add the end of the request.
    string footer = DOUBLE_DASH + boundary + "--" + NEWLINE;
    formData.Write(encoding.GetBytes(footer), 0, footer.Length);

    // The stream is rewound so that Read copies the whole body from the start.
    formData.Position = 0;
    byte[] formDataBytes = new byte[formData.Length];
    formData.Read(formDataBytes, 0, formDataBytes.Length);
    formData.Close();
    return formDataBytes;
  }
}
