namespace Patcher
{
    partial class MainForm
    {
        /// <summary>
        /// 필수 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imgLogo = new System.Windows.Forms.PictureBox();
            this.prgBG = new System.Windows.Forms.PictureBox();
            this.prgGuage = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.lbState = new System.Windows.Forms.Label();
            this.lbPrgress = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.prgBG)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.prgGuage)).BeginInit();
            this.SuspendLayout();
            // 
            // imgLogo
            // 
            this.imgLogo.Image = global::Patcher.Properties.Resources.im__launcher;
            this.imgLogo.Location = new System.Drawing.Point(185, 94);
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.Size = new System.Drawing.Size(108, 31);
            this.imgLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgLogo.TabIndex = 0;
            this.imgLogo.TabStop = false;
            // 
            // prgBG
            // 
            this.prgBG.Image = global::Patcher.Properties.Resources.gg_back;
            this.prgBG.Location = new System.Drawing.Point(79, 63);
            this.prgBG.Name = "prgBG";
            this.prgBG.Size = new System.Drawing.Size(320, 15);
            this.prgBG.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.prgBG.TabIndex = 1;
            this.prgBG.TabStop = false;
            // 
            // prgGuage
            // 
            this.prgGuage.Image = global::Patcher.Properties.Resources.gg_front;
            this.prgGuage.Location = new System.Drawing.Point(79, 63);
            this.prgGuage.Name = "prgGuage";
            this.prgGuage.Size = new System.Drawing.Size(0, 15);
            this.prgGuage.TabIndex = 2;
            this.prgGuage.TabStop = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // lbState
            // 
            this.lbState.AutoSize = true;
            this.lbState.Font = new System.Drawing.Font("NanumSquare_ac Bold", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(129)));
            this.lbState.ForeColor = System.Drawing.Color.FromArgb(22, 67, 128);
            this.lbState.Location = new System.Drawing.Point(79, 42);
            this.lbState.Name = "lbState";
            this.lbState.Size = new System.Drawing.Size(189, 16);
            this.lbState.TabIndex = 5;
            this.lbState.Text = "STUDY BOOSTER Download";
            // 
            // lbPrgress
            // 
            this.lbPrgress.Font = new System.Drawing.Font("NanumSquare_ac ExtraBold", 30F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(129)));
            this.lbPrgress.ForeColor = System.Drawing.Color.FromArgb(0, 118, 249);
            this.lbPrgress.Location = new System.Drawing.Point(298, 28);
            this.lbPrgress.Name = "lbPrgress";
            this.lbPrgress.Size = new System.Drawing.Size(105, 34);
            this.lbPrgress.TabIndex = 6;
            this.lbPrgress.Text = "0%";
            this.lbPrgress.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(477, 153);
            this.Controls.Add(this.lbPrgress);
            this.Controls.Add(this.lbState);
            this.Controls.Add(this.prgGuage);
            this.Controls.Add(this.prgBG);
            this.Controls.Add(this.imgLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Study Booster";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.prgBG)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.prgGuage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox imgLogo;
        private System.Windows.Forms.PictureBox prgBG;
        private System.Windows.Forms.PictureBox prgGuage;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.Label lbState;
        private System.Windows.Forms.Label lbPrgress;
    }
}
