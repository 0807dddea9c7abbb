namespace GizliBilgi
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// Form that hides text in the lowest bit of a file's bytes and reads it back. Writing and
    /// reading must agree on the 50-byte offset, the 7 bits per character and the "[[" and "]]"
    /// markers.
    /// </summary>
    public class GizliBilgi : Form
    {
        private Button butonyaz, butonoku;
        private TextBox metin;
        private Button butonhakkinda;
        private IContainer components = null;
        private TextBox parola;
        private Label label1, label2;

        public GizliBilgi()
        {
            // Also attaches the yaz, oku and hakkinda handlers to the buttons.
            InitializeComponent();
        }

        /// <summary>
        /// Copies the chosen source file to the target, putting one payload bit into the lowest bit
        /// of each byte from byte 50 on. The payload is "[[" + text + "]]", with an optional "\sfr"
        /// password prefix and Turkish letters, spaces and digits replaced by backslash codes.
        /// Characters still outside ASCII are dropped and only reported.
        /// </summary>
        private void yaz(object sender, EventArgs e)
        {
            // Metin yazmada hata olusturacak degisken
            bool hata = false;
            // Bazi karakterlerin ASCII'de olmadigini gosterecek bayrak
            bool ASCIIDisi = false;
            // Kaynak dosyadan okunan byte
            int birBasamak = 0;
            // Dongu icerisindeki sayac
            int sayac;
            // Kaynak dosya
            string kaynak = "";
            // Hedef dosya
            string hedef = "";
            // Parolayi tutar
            string parolaTexti = "";
            // Gizlenecek metnin ozel formati
            string ozelFormatTexti = "";
            // Metnin karakterleri, binary sisteme cevrilmis halde bu degiskende toplanir
            string yigin = "";
            // Yazilacak metin ASCII'ye gore ayirilmak uzere textBox'tan alindi
            ozelFormatTexti = metin.Text.Trim();
            // metin textBox'u bos ise kullaniciyi uyar
            if (ozelFormatTexti == "") MessageBox.Show("Lütfen gizlenecek metni girin!");
            else
            {
                // Eger parola yazildiyse
                parolaTexti = parola.Text.Trim();
                // ve parola bos degil ise
                if (parolaTexti != "")
                    // Parolayi, gizlenecek bilginin basina ayirici tag (\sfr) ile birlikte yaz
                    ozelFormatTexti = "\\sfr" + parolaTexti + "\\" + ozelFormatTexti;
                // Bilgi gizlenecek Kaynak dosyayi ac
                OpenFileDialog ac_kaynak = new OpenFileDialog();
                ac_kaynak.Title = "Bilgi gizlenecek dosyayı seçiniz";
                ac_kaynak.Filter = "Resim ve Ses Dosyaları|*.bmp;*.gif;*.jpeg;*.jpg;*.mp3;*.png";
                ac_kaynak.FilterIndex = 1;
                // Hedef dosyayi ac
                if (ac_kaynak.ShowDialog() == DialogResult.OK)
                {
                    kaynak = ac_kaynak.FileName;
                    SaveFileDialog hedef_dosya = new SaveFileDialog();
                    hedef_dosya.Title = "Hedef dosyayı seçin";
                    // The target may only take the source's extension.
                    hedef_dosya.Filter = "Resim ve Ses Dosyaları|*" + Path.GetExtension(kaynak);
                    hedef_dosya.FilterIndex = 1;
                    if (hedef_dosya.ShowDialog() == DialogResult.OK)
                    {
                        // If either dialog is cancelled, kaynak or hedef stays empty and the check
                        // below stops the write.
                        hedef = hedef_dosya.FileName;
                    }
                }
                // Eger dosyalar bos ise kullaniciyi uyar
                if (kaynak == "" || hedef == "")
                    MessageBox.Show("Lütfen kaynak ve hedef dosya seçin!");
                else
                {
                    // Metni ozel formata cevir
                    ozelFormatTexti = "[[" + ozelFormatTexti.Replace("Ç", "\\C\\").Replace("ç", "\\c\\").Replace("Ğ", "\\G\\").Replace("ğ", "\\g\\").Replace("İ", "\\I\\").Replace("ı", "\\i\\").Replace("Ö", "\\O\\").Replace("ö", "\\o\\").Replace("Ş", "\\S\\").Replace("ş", "\\s\\").Replace("Ü", "\\U\\").Replace("ü", "\\u\\").Replace(" ", "\\b\\").Replace("0", "\\sifir\\").Replace("1", "\\bir\\").Replace("2", "\\iki\\").Replace("3", "\\uc\\").Replace("4", "\\dort\\").Replace("5", "\\bes\\").Replace("6", "\\alti\\").Replace("7", "\\yedi\\").Replace("8", "\\sekiz\\").Replace("9", "\\dokuz\\") + "]]";
                    // metin textBox'undaki yazinin ASCII koduna cevir
                    // (cevrilemeyen karakterler, soru isaretinden ayrilsin diye 0 olur)
                    byte[] textASCII = Encoding.GetEncoding("us-ascii", new EncoderReplacementFallback("\0"),
                        DecoderFallback.ReplacementFallback).GetBytes(ozelFormatTexti);
                    // ASCII kodunu dondururken yapilan hatalara karsi kontrol mekanizmasi
                    // Metni binary sisteme cevir
                    for (sayac = 0; sayac < textASCII.Length; ++sayac)
                        if (textASCII[sayac] == 0)
                            // Eger karakter terclume edilemiyorsa ASCII'dedegildir bayragini kullan
                            ASCIIDisi = true;
                        else
                            // Gizlenecek metin uzunlugunu bulmak icin butun karakterlerin 
                            // binary sistemdeki karsiliklarini birlestir
                            yigin += Convert.ToString(textASCII[sayac], 2).PadLeft(7, '0');
                    // gizlenecek bit sayisini tut
                    int loop_boyu = yigin.Length;
                    // Islemlerimiz icin dosyalari ac, eger dosya bulunamazsa dur
                    FileStream kaynakDosya;
                    // FileNotFoundException is an IOException, so its catch must come first or the
                    // general message would take it.
                    try
                    {
                        kaynakDosya = new FileStream(kaynak, FileMode.Open, FileAccess.Read);
                    }
                    catch (FileNotFoundException hata_yaz)
                    {
                        MessageBox.Show("Kaynak dosya bulunamadı!\n" + hata_yaz.Message);
                        hata = true;
                        return;
                    }
                    catch (Exception hata_yaz) when (hata_yaz is IOException || hata_yaz is UnauthorizedAccessException)
                    {
                        MessageBox.Show("Kaynak dosya açılamadı!\n" + hata_yaz.Message);
                        hata = true;
                        return;
                    }
                    // Eger yazarken acamiyorsa dur 
                    FileStream hedefDosya;
                    try
                    {
                        // FileMode.Create overwrites or truncates an existing target.
                        hedefDosya = new FileStream(hedef, FileMode.Create);
                    }
                    catch (Exception hata_hedef) when (hata_hedef is IOException || hata_hedef is UnauthorizedAccessException)
                    {
                        // The source is already open, so it is closed here before returning.
                        kaynakDosya.Close();
                        MessageBox.Show("Hedef dosya açılamadı!\n" + hata_hedef.Message);
                        hata = true;
                        return;
                    }
                    // Tanimladigimiz hatalardan birisine rastlanmadiysa dosyalarimizi 
                    // binary sisteme cevir ve diğer dosyaya yaz
                    if (hata == false)
                    {
                        // Starting at -50 means the first 50 bytes are copied unchanged and bit 0
                        // of the payload goes into byte 50. Example: "a" with no password is
                        // "[[a]]", which is 5 characters × 7 = 35 bits. That changes bytes 50–84,
                        // so the source needs at least 85 bytes.
                        sayac = -50;
                        // Every source byte is written. Only the lowest bit of bytes inside the
                        // payload range changes: & 0xFE clears it and | 0x01 sets it. If the
                        // source is too short, the target still holds a cut-off payload; only the
                        // message differs.
                        do
                        {
                            // Degiskenimiz icine siradaki 8 biti oku
                            birBasamak = kaynakDosya.ReadByte();
                            // Dosyanin sonuna gelinmediyse
                            if (birBasamak != -1)
                            {
                                // okunan sayilik degeri byte turunden al
                                byte sekizBit = (byte)birBasamak;
                                // gizlenecek bitlerin araligindaysa
                                if ((sayac >= 0) && (sayac < loop_boyu))
                                    // textASCII'yi binary sisteme cevirdigimiz yigindaki her sifiri
                                    if (yigin[sayac] == '0')
                                        // okudugumuz dosyaya aktararak karakterleri dosyaya sifir olarak 
                                        // işliyoruz, degil ise bir olarak isliyoruz
                                        sekizBit = (byte)(sekizBit & 0xFE);
                                    else
                                        sekizBit = (byte)(sekizBit | 0x01);
                                // yazma islemini tamamla
                                hedefDosya.WriteByte(sekizBit);
                                // dongu sayacini bir arttir
                                sayac++;
                            }
                            // Kaynak dosyanin sonuna kadar devam et
                        } while (birBasamak != -1);
                        // Kaynak dosya butun bitleri almaya yetmediyse basari bildirme
                        if (sayac < loop_boyu)
                            MessageBox.Show("Kaynak dosya, metni gizlemek için çok küçük!");
                        // Degiskenimiz daha once haberiniz olmadan ASCII'de tespit 
                        // edilemedigini biliyorsa buna gore mesaj ver
                        else if (ASCIIDisi)
                            MessageBox.Show("İşlem tamamlandı!\nNOT: Girilen metinde ASCII'de olmayan " +
                                "karakterler tespit edildi!");
                        else
                            MessageBox.Show("İşlem başarıyla tamamlandı!" + "\n" + "(" +
                                sayac + " Byte" + ")");
                        // Dosyalarimizi kapat
                        kaynakDosya.Close();
                        hedefDosya.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the lowest bit of each byte from byte 50 on. It checks for "[[" in the first 14
        /// bits, then stops at "]]" on a 7-bit boundary. After that it undoes the backslash codes,
        /// strips the markers and checks the password.
        /// </summary>
        private void oku(object sender, EventArgs e)
        {
            // Metin okurken hata olusturacak degisken
            bool hata = false;
            // Dongu icerisindeki sayac
            int loop;
            // Kaynak dosyadan okunan byte
            int birBasamak = 0;
            // Kaynak dosya
            string kaynak = "";
            // Okunan byte'lar, binary sisteme cevrilmis halde once bu degiskende toplanir
            string binary = "";
            // Toplanan binary'ler, karakter dizisi olarak buraya toplanir
            string yigin = "";
            // Parola degisken buna okunur
            string parolaTexti = "";
            // Okunan son bitler burada toplanir
            string tampon = "";
            // Kaynak dosyayi ac
            OpenFileDialog ac = new OpenFileDialog();
            ac.Title = "Bilgi okunacak dosyayı seçiniz";
            ac.Filter = "Resim ve Ses Dosyaları|*.bmp;*.gif;*.jpeg;*.jpg;*.mp3;*.png";
            ac.FilterIndex = 1;
            if (ac.ShowDialog() == DialogResult.OK)
            {
                kaynak = ac.FileName;
            }
            // kaynak stays empty when the dialog is cancelled.
            if (kaynak == "")
                MessageBox.Show("Lütfen kaynak dosya seçin!");
            else
            {
                FileStream kaynakDosya;
                // The same catch order as in yaz applies, with FileNotFoundException before the
                // general case.
                try
                {
                    kaynakDosya = new FileStream(kaynak, FileMode.Open, FileAccess.Read);
                }
                catch (FileNotFoundException hata_oku)
                {
                    MessageBox.Show("Kaynak dosya bulunamadı!\n" + hata_oku.Message);
                    hata = true;
                    return;
                }
                catch (Exception hata_oku) when (hata_oku is IOException || hata_oku is UnauthorizedAccessException)
                {
                    MessageBox.Show("Kaynak dosya açılamadı!\n" + hata_oku.Message);
                    hata = true;
                    return;
                }
                // Kaynak dosyada bilginin gizlendigi yeri bul
                // Bilginin sonundaki isaret (]]) bulunana kadar okumaya devam et
                if (hata == false)
                {
                    bool anahtar = true;
                    // This must match the -50 used in yaz, or the bits are read out of step.
                    loop = -50;
                    // The loop ends at end of file or when the end marker is seen. If the file
                    // ends first, every bit gathered so far is decoded as is.
                    do
                    {
                        // Degiskenimiz icine siradaki 8 biti oku
                        birBasamak = kaynakDosya.ReadByte();
                        // Dosyanin sonuna gelinmediyse
                        if (birBasamak != -1)
                        {
                            // Gizlenen bitlerin basladigi yere gelindiyse
                            if (loop >= 0)
                            {
                                // degiskeni binary sisteme cevir
                                binary = Convert.ToString(birBasamak, 2);
                                // binary sistemdeki degerin son bitini tampon degiskenine aktararak
                                // bilginin ASCII olarak int degere cevirilebilmesini sagla
                                tampon += binary.Substring(binary.Length - 1, 1);
                            }
                            // Counted for every byte, including the 50 skipped ones, so loop
                            // equals the number of payload bits read.
                            loop++;
                        }
                        // 14 bits are two 7-bit characters. '[' is 91 = 1011011, so "[[" is
                        // 10110111011011.
                        if (loop == 14)
                        {
                            // Gizlenen bilginin baslangic isareti ([[) var mi diye kontrol et
                            if (tampon != "10110111011011")
                            {
                                // Setting anahtar to false ends the read loop, and hata skips
                                // decoding.
                                MessageBox.Show("Bu dosyaya daha önce bilgi gizlenmedi!");
                                hata = true;
                                // ']' is 93 = 1011101, so "]]" is 10111011011101. Requiring loop >
                                // 28 means at least 14 bits are always there for Substring. A "]]"
                                // inside the text also ends the read at that point.
                                anahtar = false;
                            }
                        }
                        else if (loop > 28 && loop % 7 == 0)
                            // Bilginin sonu (]]) karakter sinirinda bulununca dur
                            anahtar = tampon.Substring(tampon.Length - 14) != "10111011011101";
                        // Dongu sartlari
                    } while ((birBasamak != -1) && (anahtar == true));
                    // Islemimizi tamamladiysak kaynak dosyayi kapat
                    kaynakDosya.Close();
                }
                if (hata == false)
                {
                    // Starting at 1 makes every 7th bit close a character. Fewer than 7 trailing
                    // bits are dropped.
                    loop = 1;
                    // binary degerimizi temizleyelim
                    binary = "";
                    // bilgimizin oldugu kismi 7'lik dizinlere cevirelim
                    foreach (char elemanKarakter in tampon)
                    {
                        binary += elemanKarakter.ToString();
                        if (loop == 7)
                        {
                            loop = 0;
                            // dizimizi ASCII karakterine cevirelim
                            yigin += (char)Convert.ToInt32(binary, 2);
                            // bir sonraki bayt icin hazirla
                            binary = "";
                        }
                        loop++;
                    }
                    // Tum isaretlemler (\sifir, \bir, \iki, vb.)
                    // Tum turkce karakter kökleri (\S, \G, \U, vb.)
                    // Kodlar sagdan sola birer birer cevrilir; iki kodun arasindaki tek harf (" o " gibi) kod sanilmaz
                    yigin = Regex.Replace(yigin, @"\\(C|c|G|g|I|i|O|o|S|s|U|u|b|sifir|bir|iki|uc|dort|bes|alti|yedi|sekiz|dokuz)\\",
                        kod => kod.Value.Replace("\\C\\", "Ç").Replace("\\c\\", "ç").Replace("\\G\\", "Ğ").Replace("\\g\\", "ğ").
                        Replace("\\I\\", "İ").Replace("\\i\\", "ı").
                        Replace("\\O\\", "Ö").Replace("\\o\\", "ö").
                        Replace("\\S\\", "Ş").Replace("\\s\\", "ş").
                        Replace("\\U\\", "Ü").Replace("\\u\\", "ü").Replace("\\b\\", " ").
                        Replace("\\sifir\\", "0").Replace("\\bir\\", "1").Replace("\\iki\\", "2").
                        Replace("\\uc\\", "3").Replace("\\dort\\", "4").Replace("\\bes\\", "5").
                        Replace("\\alti\\", "6").Replace("\\yedi\\", "7").Replace("\\sekiz\\", "8").
                        Replace("\\dokuz\\", "9"), RegexOptions.RightToLeft);
                    // This removes the two-character "[[" and "]]" markers. A shorter result is
                    // kept as it is.
                    if (yigin.Length > 4)
                    {
                        // Cift kosede isaretleme yapildigindan bilgi cekerken bunlari silelim
                        yigin = yigin.Substring(2, yigin.Length - 4);
                        // The guard makes sure there are at least 4 characters, so Substring(0, 4)
                        // cannot throw.
                        if (yigin.Length > 5)
                        {
                            // Eger dosya parola korumali ise
                            if (yigin.Substring(0, 4) == "\\sfr")
                            {
                                // Only "password\text" remains after this.
                                yigin = yigin.Substring(4);
                                // parolaTexti degiskenini parola ile ayir
                                string[] ayir = yigin.Split('\\');
                                // The password is taken only when exactly one backslash remains.
                                // Otherwise parolaTexti stays empty, and the whole remainder is
                                // shown only if the password box is empty.
                                if (ayir.Length == 2)
                                {
                                    parolaTexti = ayir[0];
                                    yigin = ayir[1];
                                }
                            }
                        }
                    }
                    // eger dosyanin parolasi sifre alaninda yazan ile ayni ise
                    if (parolaTexti == parola.Text.Trim())
                        // gizlenmis bilgiyi acigini metin textBox'una yaz
                        metin.Text = yigin;
                    else
                        MessageBox.Show("Dosya parola korumalı!" + "\n" +
                            "Lütfen doğru parolayı girin!");
                }
            }
        }

        private void hakkinda(object sender, EventArgs e)
        {
            MessageBox.Show("Velrerel GizliBilgi 1.0" + "\n" + "2013 © Deniz Yıldırım" + "\n" +
                "http://deniz.example", "Hakkında");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GizliBilgi));
            this.butonyaz = new System.Windows.Forms.Button();
            this.butonoku = new System.Windows.Forms.Button();
            this.metin = new System.Windows.Forms.TextBox();
            this.butonhakkinda = new System.Windows.Forms.Button();
            this.parola = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // butonyaz
            // 
            this.butonyaz.Location = new System.Drawing.Point(76, 364);
            this.butonyaz.Name = "butonyaz";
            this.butonyaz.Size = new System.Drawing.Size(168, 57);
            this.butonyaz.TabIndex = 3;
            this.butonyaz.Text = "Bilgi Yaz";
            this.butonyaz.UseVisualStyleBackColor = true;
            this.butonyaz.Click += new System.EventHandler(this.yaz);
            // 
            // butonoku
            // 
            this.butonoku.Location = new System.Drawing.Point(365, 364);
            this.butonoku.Name = "butonoku";
            this.butonoku.Size = new System.Drawing.Size(172, 57);
            this.butonoku.TabIndex = 5;
            this.butonoku.Text = "Bilgi Oku";
            this.butonoku.UseVisualStyleBackColor = true;
            this.butonoku.Click += new System.EventHandler(this.oku);
            // 
            // metin
            // 
            this.metin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(238)))), ((int)(((byte)(255)))));
            this.metin.Location = new System.Drawing.Point(12, 30);
            this.metin.Multiline = true;
            this.metin.Name = "metin";
            this.metin.Size = new System.Drawing.Size(596, 264);
            this.metin.TabIndex = 1;
            // 
            // butonhakkinda
            // 
            this.butonhakkinda.Location = new System.Drawing.Point(282, 364);
            this.butonhakkinda.Name = "butonhakkinda";
            this.butonhakkinda.Size = new System.Drawing.Size(51, 57);
            this.butonhakkinda.TabIndex = 4;
            this.butonhakkinda.Text = "?";
            this.butonhakkinda.UseVisualStyleBackColor = true;
            this.butonhakkinda.Click += new System.EventHandler(this.hakkinda);
            // 
            // parola
            // 
            this.parola.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(238)))), ((int)(((byte)(255)))));
            this.parola.Location = new System.Drawing.Point(76, 325);
            this.parola.Name = "parola";
            this.parola.PasswordChar = '*';
            this.parola.Size = new System.Drawing.Size(461, 22);
            this.parola.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(85)))), ((int)(((byte)(221)))));
            this.label1.Location = new System.Drawing.Point(291, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 17);
            this.label1.TabIndex = 5;
            this.label1.Text = "Metin";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(34)))), ((int)(((byte)(85)))), ((int)(((byte)(221)))));
            this.label2.Location = new System.Drawing.Point(282, 301);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 17);
            this.label2.TabIndex = 6;
            this.label2.Text = "Parola";
            // 
            // GizliBilgi
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(238)))), ((int)(((byte)(255)))));
            this.ClientSize = new System.Drawing.Size(620, 434);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.parola);
            this.Controls.Add(this.butonhakkinda);
            this.Controls.Add(this.metin);
            this.Controls.Add(this.butonoku);
            this.Controls.Add(this.butonyaz);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GizliBilgi";
            this.Text = "Velrerel GizliBilgi 1.0";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // SetCompatibleTextRenderingDefault must run before any window is created, so Run
            // comes last.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new GizliBilgi());
        }
    }
}
