/*
 * Turns or mirrors a JPEG file in place when the form loads. The constructor takes a command, a
 * path and an action code from the first three arguments and keeps the built-in defaults for any
 * that are missing. Form1_Load calls RotateFlip only when the command is "file", and it times the
 * call. RotateFlip maps the code to a GDI+ transformation and sets the orientation tag to 1. It
 * saves the result to a temp file and copies that file over the original.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;

namespace rotateImage
{
    public partial class Form1 : Form
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }
        private IContainer components = null;
        string command = "file";
        string path = @"D:\DSC_0104.JPG";
        string action = "left90";
        public Form1(string[] args)
        {
            InitializeComponent();


            // If there are fewer than three arguments, the first missing index throws and the
            // catch ignores it. Values assigned before that keep the argument, and the rest keep
            // their defaults; for example, one argument sets only command.
            try
            {

                command = args[0];
                path = args[1];
                action = args[2];


               
            }
            catch (Exception) {

            }
            MessageBox.Show(command);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                DateTime startTime = DateTime.Now;
                // Any other command skips the work but still shows the elapsed-time message.
                if (command == "file")
                {
                    RotateFlip(path, action);
                }
                TimeSpan ts = DateTime.Now.Subtract(startTime);
                MessageBox.Show("操作完成。耗时："+ts.TotalMilliseconds.ToString());
            }
            catch (Exception ex)
            {
                // When an exception is thrown, the elapsed-time message is skipped and the error
                // goes only to the console.
                Console.WriteLine(ex.ToString());
            }
            Console.Read();
        }

        /// <summary>
        /// 旋转图片，不会影响图片元数据
        /// </summary>
        /// <param name="fileName">文件地点</param>
        /// <param name="rotate">旋转代码</param>
        public static void RotateFlip(string fileName, string rotate)
        {
            // Codes "2" to "8" follow the EXIF orientation numbering, with "left90" handled like
            // "8". A code can set a turn, a mirror or both; "5" and "7" need both, which is why
            // there are two passes below.
            EncoderValue? rotation = null;
            EncoderValue? flip = null;
            switch (rotate)
            {
                case "2": flip = EncoderValue.TransformFlipHorizontal; break;
                case "3": rotation = EncoderValue.TransformRotate180; break;
                case "4": flip = EncoderValue.TransformFlipVertical; break;
                case "5": flip = EncoderValue.TransformFlipHorizontal; rotation = EncoderValue.TransformRotate90; break;
                case "6": rotation = EncoderValue.TransformRotate90; break;
                case "7": flip = EncoderValue.TransformFlipHorizontal; rotation = EncoderValue.TransformRotate270; break;
                case "8": case "left90": rotation = EncoderValue.TransformRotate270; break;
                // Any other code, including "1", returns before the file is opened, so the
                // file is left untouched.
                default: return;
            }

            //下面是GDI+图片处理了
            EncoderParameters ep = new EncoderParameters(1);
            Encoder enc = Encoder.Transformation;
            // The last encoder whose MIME type is "image/jpeg" wins. If none matches, codecInfo
            // stays null.
            ImageCodecInfo[] ici = ImageCodecInfo.GetImageEncoders();
            ImageCodecInfo codecInfo = null;

            //获取Jpeg格式的编码器
            foreach (ImageCodecInfo i in ici)
                if (i.MimeType == "image/jpeg") codecInfo = i;

            //生成临时文件名。
            string tempFileName = Path.ChangeExtension(fileName, ".tmp" + Path.GetExtension(fileName));

            //打开原图
            Image img = Image.FromFile(fileName);

            //我们把原图的方向设置为1，即待会生成的新图的方向
            try
            {
                // Tag 274 holds the orientation. An image without it throws here, and the empty
                // catch leaves the metadata unchanged. Setting the tag to 1 keeps viewers from
                // applying the old orientation again to pixels that are already turned.
                PropertyItem pi = img.GetPropertyItem(274);
                pi.Value[0] = 1;  //Set orientation value to one
                img.SetPropertyItem(pi);
            }
            catch
            {
            }

            // Both passes save to the same temp name beside the original, so the mirror pass
            // replaces the turned result. For example, D:\a.JPG gives D:\a.tmp.JPG.
            try
            {
                //旋转图片
                if (rotation != null)
                {
                    // The transformation is passed as an encoder parameter to the save, so the
                    // bitmap itself is never rotated in memory.
                    ep.Param[0] = new EncoderParameter(enc, (long)rotation.Value);
                    img.Save(tempFileName, codecInfo, ep);
                }
               

                //但因GDI+有个BUG，一次只能转一个方向。
                //所以实施分开转换
                if (flip != null)
                {
                    // After a turn, the mirror goes on the turned temp file, read into memory so it can be overwritten.
                    if (rotation != null)
                    {
                        img.Dispose();
                        img = Image.FromStream(new MemoryStream(File.ReadAllBytes(tempFileName)));
                    }
                    ep.Param[0] = new EncoderParameter(enc, (long)flip.Value);
                    img.Save(tempFileName, codecInfo, ep);
                }
            }
            finally
            {
                // The image must be disposed here, also when a save throws, because Image.FromFile
                // keeps the original file locked until then and the copy below would fail.
                img.Dispose();
            }
            // If a save threw, the exception leaves the method after the finally block, so the
            // original file is not replaced.
            img = null;

            //判断临时文件是否存在
            if (File.Exists(tempFileName))
            {
                //存在的话用临时文件覆盖原图，并删除临时文件
                File.Copy(tempFileName, fileName, true);
                // The overwrite copy followed by the delete leaves only the transformed image
                // under the original name.
                File.Delete(tempFileName);
            }
        }
    }
}
