using System.Security.Cryptography;

/// <summary>
/// Базовый класс для реализации каскадного преобразования.
/// Используется пять криптографических преобразований, чье
/// применение зависит от выбранного режима шифрования.
/// </summary>
abstract class CascadeCipher2
{
    #region Поля

    /// <summary>
    /// Массив <see href="http://msdn2.microsoft.com/library/ys7hfh67.aspx"><c>SymmetricAlgorithm</c></see>
    /// используемых криптографических преобразований.
    /// </summary>
    private readonly SymmetricAlgorithm[] _algs = new SymmetricAlgorithm[5];

    #endregion

    #region Конструкторы, инициализация

    /// <summary>
    /// Создает экземпляр класса <see cref="CascadeCipher2"/> на основе
    /// семени и расширенного размера шифруемых данных.
    /// </summary>
    /// <param name="seed">
    /// Семя ключа, используемое для создания элементов преобразований.
    /// </param>
    /// <param name="extendedDataSize">
    /// Расширенный размеру шифруемых данных.
    /// </param>
    public CascadeCipher2(byte[] seed, long extendedDataSize)
        : this(seed, LongToBytes(extendedDataSize))
    {
    }

    /// <summary>
    /// Создает экземпляр класса <see cref="CascadeCipher2"/> на основе
    /// семени и расширенного размера шифруемых данных.
    /// </summary>
    /// <param name="seed">
    /// Семя ключа, используемое для создания элементов преобразований.
    /// </param>
    /// <param name="eds">
    /// Расширенный размеру шифруемых данных в виде байтов.
    /// </param>
    public CascadeCipher2(byte[] seed, byte[] eds)
    {
        // Создаем генератор ключевого материала на основе семени и расширенного размера шифруемых данных
        FallbackDeriveBytes gen = new FallbackDeriveBytes(seed, eds, 1);
        // Заполняем массив используемых криптографических преобразований

        for (int i = 0; i < 5; i++)
        {
            // Each stage gets its own key and IV drawn in sequence from one generator, so stage
            // order and the read sizes fix the keys; changing either changes every ciphertext.
            CascadeCipher alg = new CascadeCipher(new SymmetricAlgorithm[] { new DefaultCipher() });
            alg.Key = gen.GetBytes(alg.KeySize / 8);
            alg.IV = gen.GetBytes(alg.GetFirstBlockSize() / 8);
            _algs[i] = alg;
        }
    }

    #endregion

    #region Статические методы

    /// <summary>
    /// Округляет размер в большую сторону до числа, кратного 4.
    /// </summary>
    /// <param name="size">
    /// Размер, который следует округлить.
    /// </param>
    /// <returns>
    /// Округленное число.
    /// </returns>
    protected static int AlignTo4(
        int size
    )
    {
        // Rounds up to a multiple of 4, e.g. 5 becomes 8 and 8 stays 8.
        return (size + 3) / 4 * 4;
    }

    /// <summary>
    /// Округляет размер в большую сторону до числа, кратного 4. К нему 
    /// учитывается размер 4-х байтов, содержащий размер шифруемых данных.
    /// </summary>
    /// <param name="size">
    /// Размер, который следует округлить.
    /// </param>
    /// <returns>
    /// Округленное число.
    /// </returns>
    public static int PaddedLength(
       int size
    )
    {
        // Adds 4 bytes for the length field before rounding, e.g. 10 becomes 14 then 16; 0 gives
        // 4.
        return AlignTo4(size + 4);
    }

    /// <summary>
    /// Возвращает расширенный размер в виде массива байтов.
    /// </summary>
    /// <param name="eds">
    /// Расширенный размер.
    /// </param>
    /// <returns>
    /// Массив из 8 байтов.
    /// </returns>
    protected static byte[] LongToBytes(long eds)
    {
        // Eight bytes, least significant first, so 1 becomes 01 00 00 00 00 00 00 00.
        byte[] data = new byte[8];
        WriteInt64(eds, data, 0);
        return data;
    }

    /// <summary>
    /// Устанавливает 8-ми байтовое длинное целое.
    /// </summary>
    /// <param name="value">
    /// 8-ми байтовое длинное целое.
    /// </param>
    /// <param name="data">
    /// Массив байтов, куда устанавливается длинное целое.
    /// </param>
    /// <param name="dataOffset">
    /// Начальное смещение.
    /// </param>
    protected static void WriteInt64(
        long value,
        byte[] data,  
        int dataOffset
    )
    {
        data[dataOffset] = (byte)value;
        data[dataOffset + 1] = (byte)(value >> 8);
        data[dataOffset + 2] = (byte)(value >> 16);
        data[dataOffset + 3] = (byte)(value >> 24);
        data[dataOffset + 4] = (byte)(value >> 32);
        data[dataOffset + 5] = (byte)(value >> 40);
        data[dataOffset + 6] = (byte)(value >> 48);
        data[dataOffset + 7] = (byte)(value >> 56);
    }

    /// <summary>
    /// Возвращает 4-х байтовое целое.
    /// </summary>
    /// <param name="data">
    /// Массив байтов, куда записано целое.
    /// </param>
    /// <param name="dataOffset">
    /// Начальное смещение.
    /// </param>
    /// <returns>
    /// 4-х байтовое целое.
    /// </returns>
    protected static int ReadInt32(byte[] data, int dataOffset)
    {
        // Little-endian read, the inverse of WriteInt32; the top byte shifted by 24 can yield a
        // negative int.
        return data[dataOffset] | (data[dataOffset + 1] << 8) |
            (data[dataOffset + 2] << 16) | (data[dataOffset + 3] << 24);
    }

    /// <summary>
    /// Устанавливает 4-х байтовое целое.
    /// </summary>
    /// <param name="value">
    /// 4-х байтовое целое.
    /// </param>
    /// <param name="data">
    /// Массив байтов, куда устанавливается целое.
    /// </param>
    /// <param name="dataOffset">
    /// Начальное смещение.
    /// </param>
    protected static void WriteInt32(
        int value,
        byte[] data,
        int dataOffset
    )
    {
        data[dataOffset] = (byte)value;
        data[dataOffset + 1] = (byte)(value >> 8);
        data[dataOffset + 2] = (byte)(value >> 16);
        data[dataOffset + 3] = (byte)(value >> 24);
    }
    #endregion

    #region Функции

    /// <summary>
    /// Вычисляет шифрование/расшифрование данных заданным способом.
    /// </summary>
    /// <param name="value">
    /// Шифруемые/расшифровываемые данные.
    /// </param>
    /// <param name="encryption">
    /// Флаг шифрования. Если равно true, данные шифруются, иначе - расшифровываются.
    /// </param>
    /// <returns>
    /// Шифрованные/расшифрованные данные.
    /// </returns>
    protected byte[] Transform(
        byte[] value, 
        bool encryption
    )
    {
        // Выполняем операции в зависимости от режима
        if (encryption)
        {
            // Если режим шифрования, используем все пять криптографических преобразований
            // в прямом порядке, чередуя шифрование и расшифрование
            for (int i = 0; i < 5; i++)
            {
                // Stages alternate encrypt, decrypt, encrypt, decrypt, encrypt, starting from
                // encryption at stage 0.
                SymmetricAlgorithm alg = _algs[i];
                ICryptoTransform ct;

                if (encryption)
                    ct = alg.CreateEncryptor();
                else
                    ct = alg.CreateDecryptor();

                using (ct)
                {
                    value = ct.TransformFinalBlock(value, 0, value.Length);
                }
                // The flag flips after every stage, which produces the alternating pattern.
                encryption = !encryption;
            }
        }
        else
        {
            // Если режим расшифрования, используем все пять криптографических преобразований
            // на обратном порядке
            for (int i = 4; i >= 0; i--)
            {
                // Decryption walks the stages from 4 down to 0, applying the opposite operation at
                // each, so it undoes the encryption pass exactly.
                SymmetricAlgorithm alg = _algs[i];
                ICryptoTransform ct;
            
                if (encryption)
                    ct = alg.CreateEncryptor();
                else
                    ct = alg.CreateDecryptor();

                using (ct)
                {
                    value = ct.TransformFinalBlock(value, 0, value.Length);
                }
                encryption = !encryption;
            }

        }

        return value;
    }

    #endregion
}
