/*
 * Walks the object graph reachable from a catalog or a page dictionary and returns the indirect
 * objects and dictionary containers it finds, with the bool values only marking membership. Both
 * walks use an explicit stack instead of recursion. Direct dictionaries and arrays are passed
 * through only to reach their entries, and indirect objects are recorded but not opened.
 * CollectPageObjects runs the same walk but stops at any container typed /Page or /Pages, so a
 * page gathers its own objects without pulling in the rest of the page tree.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	internal class CatalogDictionary : PdfCosDictionaryContainer
	{
		internal CatalogDictionary()
		{
		}

		internal CatalogDictionary(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}

		/// <summary>
		/// Depth-first walk from this catalog; a container is marked before its entries are pushed,
		/// so each one is expanded once and cycles between containers end.
		/// </summary>
		internal Dictionary<IIndirectObject, bool> CollectObjects()
		{
			Stack<PdfCosObject> stack = new Stack<PdfCosObject>();

			stack.Push(this);

			Dictionary<IIndirectObject, bool> objects = new Dictionary<IIndirectObject, bool>();

			while (stack.Count > 0)
			{
				PdfCosObject obj = stack.Pop();
				switch (obj.Type)
				{
					case PdfCosObjectType.CosContainer:
						// An indirect object is recorded, but its wrapped object is not pushed, so
						// the walk does not go through it.
						IndirectObject info = obj as IndirectObject;
						if (!objects.ContainsKey(info))
						{
							objects[info] = true;
						}
						break;

					case PdfCosObjectType.Cos:
						PdfCosDictionaryContainer dictionary = obj as PdfCosDictionaryContainer;
						if (!objects.ContainsKey(dictionary))
						{
							objects[dictionary] = true;

							string[] arrayOfKeys = dictionary.Keys;

							foreach (string key in arrayOfKeys)
							{
								obj = dictionary[key];
								PdfCosObjectType type = obj.Type;
								// Dictionaries, arrays and indirect objects are always pushed; a
								// container is pushed only if it is not yet recorded, and any
								// other kind of value, such as a number or name, is dropped.
								if (type == PdfCosObjectType.Dictionary || type == PdfCosObjectType.Array ||
									type == PdfCosObjectType.CosContainer)
								{
									stack.Push(obj);
								}
								else
								{
									if (type == PdfCosObjectType.Cos &&
										!objects.ContainsKey(obj as PdfCosDictionaryContainer))
									{
										stack.Push(obj);
									}
								}
							}
						}
						break;

					// Direct dictionaries are searched but never recorded in the result.
					case PdfCosObjectType.Dictionary:
						PdfCosDictionary dictionary2 = obj as PdfCosDictionary;
						
						string[] arrayOfKeys1 = dictionary2.Keys;

						foreach (string key in arrayOfKeys1)
						{
							obj = dictionary2[key];
							PdfCosObjectType type = obj.Type;
							if (type == PdfCosObjectType.Dictionary || type == PdfCosObjectType.Array ||
								type == PdfCosObjectType.CosContainer)
							{
								stack.Push(obj);
							}
							else
							{
								if (type == PdfCosObjectType.Cos &&
									!objects.ContainsKey(obj as PdfCosDictionaryContainer))
								{
									stack.Push(obj);
								}
							}
						}
						break;

					case PdfCosObjectType.Array:
						PdfCosArray array = obj as PdfCosArray;

						for (int i = 0; i < array.Length; i++)
						{
							obj = array[i];
							PdfCosObjectType type = obj.Type;
							if (type == PdfCosObjectType.Dictionary || type == PdfCosObjectType.Array ||
								type == PdfCosObjectType.CosContainer)
							{
								stack.Push(obj);
							}
							else
							{
								if (type == PdfCosObjectType.Cos &&
									!objects.ContainsKey(obj as PdfCosDictionaryContainer))
								{
									stack.Push(obj);
								}
							}
						}
						break;
				}
			}

			return objects;
		}

		internal Dictionary<IIndirectObject, bool> CollectPageObjects(PdfCosDictionary root)
		{	
			Stack<PdfCosObject> stack = new Stack<PdfCosObject>();

			stack.Push(root);

			// The start dictionary's /Type is set to null for the walk so the /Page filter below
			// does not skip it. It is set to /Page again before returning, whatever it held
			// before, and it stays null if the walk throws.
			root[PdfNames.Type] = null;
			Dictionary<IIndirectObject, bool> objects = new Dictionary<IIndirectObject, bool>();

			while (stack.Count > 0)
			{
				PdfCosObject obj = stack.Pop();
				switch (obj.Type)
				{
					case PdfCosObjectType.CosContainer:
						IndirectObject info = obj as IndirectObject;
						if (!objects.ContainsKey(info))
						{
							objects[info] = true;
						}
						break;

					case PdfCosObjectType.Cos:
						PdfCosDictionaryContainer dictionary = obj as PdfCosDictionaryContainer;

						string fetchProcess = dictionary.GetStringValue("/Type", "");
						// A container typed /Page or /Pages is neither recorded nor expanded, so
						// links back into the page tree lead nowhere.
						if (fetchProcess != "/Page" && fetchProcess != "/Pages")
						{
							if (!objects.ContainsKey(dictionary))
							{
								objects[dictionary] = true;

								string[] arrayOfKeys = dictionary.Keys;

								for (int i = 0; i < arrayOfKeys.Length; i++)
								{
									string key = arrayOfKeys[i];
									obj = dictionary[key];
									PdfCosObjectType type = obj.Type;
									if (type == PdfCosObjectType.Dictionary || type == PdfCosObjectType.Array ||
										type == PdfCosObjectType.CosContainer)
									{
										stack.Push(obj);
									}
									else
									{
										if (type == PdfCosObjectType.Cos &&
											!objects.ContainsKey(obj as PdfCosDictionaryContainer))
										{
											stack.Push(obj);
										}
									}
								}
							}
						}
						break;

					case PdfCosObjectType.Dictionary:
						PdfCosDictionary dictionary2 = obj as PdfCosDictionary;
						string[] arrayOfKeys1 = dictionary2.Keys;

						for (int i = 0; i < arrayOfKeys1.Length; i++)
						{
							string key = arrayOfKeys1[i];
							obj = dictionary2[key];
							PdfCosObjectType type = obj.Type;
							if (type == PdfCosObjectType.Dictionary || type == PdfCosObjectType.Array ||
								type == PdfCosObjectType.CosContainer)
							{
								stack.Push(obj);
							}
							else
							{
								if (type == PdfCosObjectType.Cos &&
									!objects.ContainsKey(obj as PdfCosDictionaryContainer))
								{
									stack.Push(obj);
								}
							}
						}
						break;

					case PdfCosObjectType.Array:
						PdfCosArray array = obj as PdfCosArray;

						for (int i = 0; i < array.Length; i++)
						{
							obj = array[i];
							PdfCosObjectType type = obj.Type;
							if (type == PdfCosObjectType.Dictionary || type == PdfCosObjectType.Array ||
								type == PdfCosObjectType.CosContainer)
							{
								stack.Push(obj);
							}
							else
							{
								if (type == PdfCosObjectType.Cos &&
									!objects.ContainsKey(obj as PdfCosDictionaryContainer))
								{
									stack.Push(obj);
								}
							}
						}
						break;
				}
			}

			root[PdfNames.Type] = PdfNames.Page;

			return objects;
		}
	}
}
