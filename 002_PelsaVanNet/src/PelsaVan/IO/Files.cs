using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace PelsaVan.IO
{
	/// <summary>
	/// アプリケーションのファイルとディレクトリを扱うメソッドを提供します。
	/// </summary>
	public static class Files
	{
		/// <summary>
		/// 実行中のアプリケーションの実行ファイルを取得します。
		/// </summary>
		public static FileInfo ExeFile
		{
			get { return new FileInfo(Assembly.GetEntryAssembly().Location); }
		}

		/// <summary>
		/// アプリケーションの設定ファイル (ユーザーのアプリケーションデータ\実行ファイル名\名前.xml) を取得します。
		/// </summary>
		/// <param name="name">設定の名前</param>
		/// <returns>設定ファイル、アプリケーションデータのフォルダがない場合は null</returns>
		public static FileInfo InitializerFile(string name)
		{
			var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			if (folder.Length == 0) {
				return null;
			}
			return new FileInfo(Path.Combine(folder, Path.GetFileNameWithoutExtension(Files.ExeFile.Name), name + ".xml"));
		}

		/// <summary>
		/// 値を XML ファイルに読み書きするシリアライザを取得します。
		/// </summary>
		/// <typeparam name="T">値の型</typeparam>
		public static XmlFileSerializer<T> SerialXml<T>()
		{
			return new XmlFileSerializer<T>();
		}

		/// <summary>
		/// 相対パスで指定したディレクトリを取得します。
		/// </summary>
		/// <param name="directory">基準のディレクトリ</param>
		/// <param name="path">相対パス</param>
		public static DirectoryInfo GetRelativeDirectory(this DirectoryInfo directory, string path)
		{
			return new DirectoryInfo(Path.Combine(directory.FullName, path));
		}
	}

	/// <summary>
	/// 値を XML ファイルに読み書きします。
	/// </summary>
	/// <typeparam name="T">値の型</typeparam>
	public sealed class XmlFileSerializer<T>
	{
		private readonly XmlSerializer _serializer = new XmlSerializer(typeof(T));

		/// <summary>
		/// ファイルから値を読み込みます。
		/// </summary>
		/// <param name="file">ファイル</param>
		/// <param name="defaultValue">ファイルがない場合の値</param>
		public T Load(FileInfo file, T defaultValue)
		{
			if (!File.Exists(file.FullName)) {
				return defaultValue;
			}
			using (var stream = file.OpenRead()) {
				return (T)this._serializer.Deserialize(stream);
			}
		}

		/// <summary>
		/// 値をファイルに書き込みます。(フォルダがない場合は作成します)
		/// </summary>
		/// <param name="file">ファイル</param>
		/// <param name="value">値</param>
		public void Save(FileInfo file, T value)
		{
			Directory.CreateDirectory(file.DirectoryName);
			using (var stream = file.Create()) {
				this._serializer.Serialize(stream, value);
			}
		}
	}
}
